using UnityEngine;

/// <summary>
/// The "ButtonBooster" prefab's root: hands its Booster, set to one booster type, to PreBoosterSetter.
/// </summary>
public class ButtonBooster : MonoBehaviour
{
    public Booster booster;

    public void ForceStart(Booster.BoosterType type)
    {
        booster.boosterType = type;
        booster.name = "Booster" + type;
    }
}
