using UnityEngine;

/// <summary>
/// Moves the object back and forth between from and to (local positions) while enabled.
/// </summary>
public class TweenPosition : MonoBehaviour
{
    public Vector3 from;
    public Vector3 to;
    public float duration = 1f;

    float elapsed;

    void OnEnable()
    {
        elapsed = 0f;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = elapsed / duration % 2f;
        if (t > 1f)
            t = 2f - t;
        transform.localPosition = from + (to - from) * t;
    }
}
