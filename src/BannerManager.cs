using UnityEngine;

/// <summary>
/// Shows one banner at a time from its prefab "Banners/&lt;BannerType&gt;"; a new banner replaces the
/// one shown. Each banner removes itself after its time.
/// </summary>
public class BannerManager : MonoSingleton<BannerManager>
{
    GameObject current;

    public MonoBehaviour Open(BannerType bannerType)
    {
        GameObject prefab = Resources.Load<GameObject>("Banners/" + bannerType);
        if (prefab == null)
        {
            Debug.LogWarning("Banner prefab missing: Banners/" + bannerType);
            return null;
        }
        if (current)
            Destroy(current);
        current = Instantiate(prefab, transform);
        current.name = bannerType.ToString();
        current.SetActive(true);
        return current.GetComponent<MonoBehaviour>();
    }
}
