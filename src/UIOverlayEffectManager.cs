using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Effects drawn over the whole screen, such as the icon of an item just received.
/// </summary>
public class UIOverlayEffectManager : MonoSingleton<UIOverlayEffectManager>
{
    const float GetRewardEffectTime = 1.5f;

    public void ShowGetRewardEffect(ServerItemIndex item)
    {
        StartCoroutine(GetRewardEffect(item));
    }

    IEnumerator GetRewardEffect(ServerItemIndex item)
    {
        GameObject effect = new GameObject("GetRewardEffect");
        effect.transform.SetParent(transform, false);
        effect.AddComponent<Image>().sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite(item);
        yield return new WaitForSeconds(GetRewardEffectTime);
        Destroy(effect);
    }
}
