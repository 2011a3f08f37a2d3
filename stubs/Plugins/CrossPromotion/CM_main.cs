// Stand-in for the cross-promotion SDK, written for this project from its callers: the promoted app is the
// "CrossPromotionUrl" setting of Resources/GameSetting.json; with it set, the campaign loads at once with a
// blank small icon and large banner, without it the campaign fails and there is no icon or banner.
using Newtonsoft.Json.Linq;
using UnityEngine;

public class CM_main
{
    private static CM_main s_instance;

    public static CM_main instance
    {
        get { return s_instance ?? (s_instance = new CM_main()); }
    }

    public bool isCrossPromotionSuceess;
    public Texture2D CM_SmallIcon;
    public Texture2D CM_LageBanner;
    public string TargetAppUrl;

    private CM_main()
    {
        TextAsset setting = Resources.Load<TextAsset>("GameSetting");
        TargetAppUrl = setting == null ? null : (string)JObject.Parse(setting.text)["CrossPromotionUrl"];
        isCrossPromotionSuceess = !string.IsNullOrEmpty(TargetAppUrl);
        if (isCrossPromotionSuceess)
        {
            CM_SmallIcon = new Texture2D(1, 1) { name = "CM_SmallIcon" };
            CM_LageBanner = new Texture2D(1, 1) { name = "CM_LageBanner" };
        }
    }
}
