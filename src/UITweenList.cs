using DG.Tweening;
using UnityEngine;

/// <summary>
/// Opens a list of UI items one after another, each growing from nothing to its full size.
/// </summary>
public class UITweenList : MonoBehaviour
{
    public Transform[] items;
    public float duration = 0.3f;
    public float interval = 0.1f;

    public void PlayTweenListOpen()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].localScale = Vector3.zero;
            items[i].DOScale(1f, duration).SetDelay(i * interval);
        }
    }
}
