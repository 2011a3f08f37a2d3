/*
 * Sets up and handles one level ball on a map. SetLevelBallNormal or SetLevelBallOCC fills in its
 * number, sprite, lock state and type. UpdateStar shows its stars, and OnPressButton opens the
 * popup that fits the type, the player's lives and the ad options. The type set by the setup call
 * decides which balls UpdateStar touches and which branch a tap takes, so a setup call must come
 * first. In the editor, outside play mode, each normal ball draws a line to the previous sibling
 * ball and is numbered by its place under its parent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UILevelBallButton : MonoBehaviour
{
    /// <summary>
    /// Set by the two setup methods; taps react only to Normal and OneCoinChallenge, and UpdateStar
    /// reacts only to Normal.
    /// </summary>
    public enum LevelBallType
    {
        Normal,
        Bonus,
        OneCoinChallenge,

        Max,
    }

    [HideInInspector]
    public int EpisodeNo;
    [HideInInspector]
    public int FriendCount;
    public Image ImageBoss;
    public Image ImageLevelBall;
    public Image[] ImageStarObjects;
    public Text TextLevel;
    public Sprite SpriteHardLevelBallUnlock;
    public Sprite SpriteHardLevelBallLock;
    public Sprite SpriteLevelBallUnlock;
    public Sprite SpriteLevelBallLock;
    /// <summary>
    /// For normal balls this is the level number; for one-coin challenge balls it holds the gid
    /// passed in, which the start popup and the goal lookup receive.
    /// </summary>
    [HideInInspector]
    public int LevelNo;
    public LevelBallType m_LevelBallType;

    #region One Coin Chalkenge rewards
    [Space(10)]
    [Header("One Coin Challenge")]
    public Text OCCTextClear;
    public Sprite SpriteOCCRewardLevelUnlock;
    public Sprite SpriteOCCRewardLevelLock;

    /// <summary>
    /// The one-coin challenge step shown on the ball and passed to its start popup, while LevelNo
    /// keeps the gid.
    /// </summary>
    private int OCCLevelIndex = 1;

    #endregion

    /// <summary>
    /// Shows a normal level with its number and boss marker, and one of four sprites picked by the
    /// hard and locked flags; for example, hard and locked gives SpriteHardLevelBallLock. Locking
    /// turns off the button's interactable flag; an unlocked call leaves the button as it is.
    /// </summary>
    public void SetLevelBallNormal(int levelNo, int episodeNo, bool _isLock = false, bool _isBoss = false, bool _isHard = false)
    {
        m_LevelBallType = LevelBallType.Normal;

        LevelNo = levelNo;
        EpisodeNo = episodeNo;

        TextLevel.text = levelNo.ToString();
        ImageBoss.gameObject.SetActive(_isBoss);

        if (_isHard)
            ImageLevelBall.sprite = _isLock ? SpriteHardLevelBallLock : SpriteHardLevelBallUnlock;
        else
            ImageLevelBall.sprite = _isLock ? SpriteLevelBallLock : SpriteLevelBallUnlock;

        if (_isLock)
        {
            Button button = transform.GetComponent<Button>();
            if (button)
                button.interactable = false;
        }
    }

    /// <summary>
    /// Sets up a one-coin challenge ball. Every star is hidden and the button starts disabled; then
    /// only the player's current step is made tappable, while other unlocked steps show a Clear!
    /// label.
    /// </summary>
    public void SetLevelBallOCC(int level, int gid, bool isLocked)
    {
        m_LevelBallType = LevelBallType.OneCoinChallenge;
        OCCLevelIndex = level;

        TextLevel.text = level.ToString();
        LevelNo = gid;

        OCCTextClear.gameObject.SetActive(false);
        for (int i = 0;i < ImageStarObjects.Length; i++) 
            ImageStarObjects[i].gameObject.SetActive(false);

        Button button = transform.GetComponent<Button>();
        if (button)
            button.interactable = false;

        // && binds tighter than ||, so the last step always gets the reward look, and the middle
        // reward step gets it only when the event has a mid reward.
        if (level == ContentsEventManager.MaxOCCLevelCount || 
            ContentsEventManager.Instance.isThereMidReward && level == ServerDataTable.Instance.OCCMidRewardLevel)
        {
            ImageLevelBall.sprite = isLocked ? SpriteOCCRewardLevelLock : SpriteOCCRewardLevelUnlock;
            // The reward sprite gets a smaller label placed lower than the ordinary one set below.
            TextLevel.transform.localPosition = new Vector2(0, -7);
            TextLevel.transform.localScale = new Vector3(0.6f, 0.6f, 1);
        }
        else
        {
            ImageLevelBall.sprite = isLocked ? SpriteLevelBallLock : SpriteLevelBallUnlock;
            TextLevel.transform.localPosition = new Vector2(0, 10);
            TextLevel.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }

        // The current step is tappable even if locked; a locked step that is not current stays
        // disabled with no label.
        if (level == ContentsEventManager.Instance.OCCGetCurrentLevel())
        {
            if (button)
                button.interactable = true;
        }
        else if (isLocked == false)
        {
            OCCTextClear.gameObject.SetActive(true);
            OCCTextClear.text = "Clear!";
        }   
    }

    /// <summary>
    /// Turns on the first starCount of the first three star images; for example, 2 shows stars 0
    /// and 1. One-coin challenge balls keep theirs hidden. ImageStarObjects needs at least three
    /// entries.
    /// </summary>
    public void UpdateStar(int starCount)
    {
        if (m_LevelBallType == LevelBallType.Normal)
        {
            for (int i = 0; i < 3; i++)
            {
                ImageStarObjects[i].gameObject.SetActive(i < starCount);
            }
        }
    }

    public void OnPressButton()
    {
        // Taps are ignored while the map is moving to the next stage or a story is playing. Only the
        // Lobby has a LobbyManager: asking for one elsewhere (the one-coin challenge map) would make
        // an empty one that the next Lobby would then find instead of its own.
        if (SceneControlManager.Instance.CurrentSceneType == SceneType.Lobby && (LobbyManager.Instance.IsNextStageMovingEvent || LobbyManager.Instance.IsDoingStoryTelling))
            return;

        SoundSFX.Play(SFXIndex.ButtonClick);
        SoundSFX.Play(SFXIndex.PopupShowAfterClick);

        // The playable-episode check is skipped in the one-coin challenge scene; elsewhere, an
        // episode this build cannot play shows the update recommendation instead of a start popup.
        if (SceneControlManager.Instance.CurrentSceneType != SceneType.OneCoinChallenge && 
            ServerDataTable.Instance.IsPlayableEpisode(EpisodeNo) == false)
        {
            ServerDataTable.Instance.RecommendUpdatePopupForPlayEpisode();
        }
        else
        {
            if (m_LevelBallType == LevelBallType.Normal)
            {
                // With lives left, or unlimited lives, the game start popup opens for LevelNo with
                // its goal, its stars so far and its hard flag.
                if (PlayerDataManager.Instance.LifeCount > 0 || PlayerDataManager.Instance.IsUnlimitLife())
                {
                    PopupGameStart popup = PopupManager.Instance.Open(PopupType.PopupGameStart) as PopupGameStart;

                    // Both the shared ad record and the start popup record that the ad was reached
                    // from a lobby level ball.
                    AppEventManager.m_TempBox.adAccessedBy = AppEventManager.AdAccessedBy.Levelball_from_Lobby;
                    PopupGameStart.accessedBy = AppEventManager.AdAccessedBy.Levelball_from_Lobby;

                    if (popup)
                        popup.SetPopupLevelStart(LevelNo, MapData.GetGoalTarget(LevelNo), PlayerDataManager.Instance.GetLevelStarPoint(LevelNo),
                            PopupGameStart.PoupGameStartType.GameStart, MapData.IsHardLevel(LevelNo));

                    // check if coin video button open
                    if (AdNetworkManager.Instance.dicServerOptionData.ContainsKey(AdRewardType.Coin) &&
                        AdNetworkManager.Instance.dicServerOptionData[AdRewardType.Coin].IsEnableAd() &&
                        AdNetworkManager.Instance.dicServerOptionData[AdRewardType.Coin].CheckCoolTimeOver() &&
                        PlayerDataManager.sequenceWinCount >= ServerDataTable.Instance.sequenceWinCountForVideoCoinView &&
                        LevelNo >= ServerDataTable.Instance.coinVideoStartLevel &&
                        !PlayerDataManager.isRejectCoinVideoPopup)
                    {
                        // The coin video popup opens on top of the start popup only when the coin
                        // ad option exists, is enabled and is past its cool time. The win streak
                        // and the level must also reach the server's thresholds, and the player
                        // must not have turned the offer down. It then overwrites the ad source.
                        AppEventManager.m_TempBox.adAccessedBy = AppEventManager.AdAccessedBy.Coin_ADReward_Popup;

                        PopupVideoCoin videoCoinPopup = PopupManager.Instance.Open(PopupType.PopupVideoCoin) as PopupVideoCoin;
                    }
                }
                else
                {
                    // With no lives, both access records name the no-more-life popup before the
                    // code picks which popup to show.
                    AppEventManager.m_TempBox.askLifeAccessedBy = AppEventManager.LifeAccessedBy.No_more_life_Automatic_Popup;
                    AppEventManager.m_TempBox.adAccessedBy = AppEventManager.AdAccessedBy.No_more_life_Popup;

                    if (AdNetworkManager.Instance.dicServerOptionData.ContainsKey(AdRewardType.Life) &&
                           AdNetworkManager.Instance.dicServerOptionData[AdRewardType.Life].IsEnableAd() &&
                           MonoSingleton<IRVManager>.Instance.CurrentNetStatus == InternetReachabilityVerifier.Status.NetVerified)
                    {
                        // The life video popup needs the life ad option enabled and a verified
                        // internet connection; otherwise the normal life popup opens.
                        PopupVideoLife popup = PopupManager.Instance.Open(PopupType.PopupVideoLife) as PopupVideoLife;
                    }
                    else
                    {
                        UIManager.Instance.OpenLifePopup();
                    }
                }
            }
            else if (m_LevelBallType == LevelBallType.OneCoinChallenge)
            {
                // One-coin challenge balls open their start popup with the step number, the gid
                // kept in LevelNo and that gid's goal.
                PopupOneCoinChallengeStart popup = PopupManager.Instance.Open(PopupType.PopupOneCoinChallengeStart)
                    as PopupOneCoinChallengeStart;

                if(popup)
                    popup.SetPopup(OCCLevelIndex, LevelNo, MapData.GetGoalTarget(LevelNo));
            }
        }
    }

    /// <summary>
    /// Editor gizmo pass, skipped in play mode. For normal balls it draws a white line to the
    /// previous sibling and sets TextLevel to the sibling index plus one, so the third child shows
    /// 3 and the chain order can be checked in the scene.
    /// </summary>
    private void OnDrawGizmos()
    {

        if (!Application.isPlaying)
        {
            if (m_LevelBallType == LevelBallType.Normal)
            {
                int sibilingIndex = transform.GetSiblingIndex();
                if (sibilingIndex > 0)
                {
                    Transform prev = transform.parent.GetChild(sibilingIndex - 1);
                    if (prev)
                    {
                        Gizmos.color = Color.white;
                        Gizmos.DrawLine(transform.position, prev.position);
                    }
                }

                TextLevel.gameObject.SetActive(true);
                TextLevel.text = (sibilingIndex + 1).ToString();
            }
        }
    }

}
