using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pre-booster on the level start popup: tapping marks it for the next level (PlayerDataManager.markPreBooster
/// at its UI index) or unmarks it; the count shows how many the player owns (PlayerPrefs "Booster_" + type).
/// </summary>
public class Booster : MonoBehaviour
{
    public enum BoosterType
    {
        PrePlusMove,
    }

    public static int startLevel;
    public static GoalTarget startTarget;

    public BoosterType boosterType;
    public GameObject objMark;
    public Text textBoosterCount;

    int uiIndex;
    bool started;

    public void ForceStart()
    {
        if (!started)
        {
            started = true;
            GetComponent<Button>().onClick.AddListener(OnClickBooster);
        }
        objMark.SetActive(false);
        UpdateTextBoosterCount();
    }

    public void SetUiIndex(int index)
    {
        uiIndex = index;
    }

    public void MarkBooster()
    {
        objMark.SetActive(true);
        PlayerDataManager.Instance.markPreBooster[uiIndex] = true;
    }

    /// <summary>
    /// keepMark leaves the saved mark, so the next SetLevelStart marks this booster again.
    /// </summary>
    public void UnMarkBooster(bool keepMark)
    {
        objMark.SetActive(false);
        if (!keepMark)
            PlayerDataManager.Instance.markPreBooster[uiIndex] = false;
    }

    public void UpdateTextBoosterCount()
    {
        textBoosterCount.text = PlayerPrefs.GetInt("Booster_" + boosterType, 0).ToString();
    }

    void OnClickBooster()
    {
        if (objMark.activeSelf)
            UnMarkBooster(false);
        else
            MarkBooster();
    }
}
