using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the tokens just collected; it goes away after ShowTime seconds.
/// </summary>
public class BannerGettingToken : MonoBehaviour
{
    public Text TextMessage;
    public float ShowTime = 2f;

    public void SetData(int tokenCount)
    {
        TextMessage.text = tokenCount.ToString();
        Destroy(gameObject, ShowTime);
    }
}
