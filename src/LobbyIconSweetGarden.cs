using System.Collections;
using UnityEngine;

public class LobbyIconSweetGarden : LobbyIcon
{
    public GameObject ObjHitEffect;

    /// <summary>
    /// Flashes the hit effect when the candy flying from a star reaches the icon.
    /// </summary>
    public IEnumerator DelaySetGretelsTreeMenuHitEffect(float delay)
    {
        yield return new WaitForSeconds(delay);
        ObjHitEffect.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        ObjHitEffect.SetActive(false);
    }
}
