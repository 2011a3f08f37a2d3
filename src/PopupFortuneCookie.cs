/*
 * Plays a fortune cookie, then offers the day's quests. On enable, it resets the cookie view and
 * darkens the backdrop. Claim plays the cookie animation, then reveals and reports a random
 * fortune after four seconds. It then generates quests and builds a staggered, animated list of
 * rows from one template row, followed by the all-clear reward and the challenge button; with no
 * quests the popup closes. Cancel and accept each report their choice and close, and disabling
 * stops the running coroutines and lightens the backdrop.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupFortuneCookie : Popup
{
    public Animator cookieEffectAnim;
    public GameObject touch;
    public Text fortuneContent;
    public string fortuneMessage;
    public int fortuneIndex;
	public Button claim;

    [Header("Quest")]
    public GameObject ObjQuestListGroup;
    public GameObject ObjBaseQuestList;
    public GameObject ObjButtonChallenge;
    public GameObject ObjButtonClose;
    public Image ImageQuestAllClearRewardIcon;
    public Text TextQuestAllClearRewardCount;
    public RectTransform RectQuestListBack;

    public override void OnEnable()
    {
        base.OnEnable();
        MonoSingleton<PopupManager>.Instance.SetImageBackBlockingDarken();
		// processShowCookie disables the claim button so the sequence cannot be started twice, and
		// it is re-enabled here so each opening starts fresh.
		claim.enabled = true;
        touch.SetActive(true);
        fortuneContent.gameObject.SetActive(false);

        ObjQuestListGroup.SetActive(false);
    }

    public void OnDisable()
    {
        StopAllCoroutines();
        MonoSingleton<PopupManager>.Instance.SetImageBackBlockingLighten();
    }

    private void SetFortuneContent()
    {
        // The int upper bound is exclusive. A roll of 7 selects "Popup_FortuneCookie_Content_7",
        // whose text is kept for the app event and shown in fortuneContent.
        int randomValue = UnityEngine.Random.Range(1, 51); // 1~50
        fortuneIndex = randomValue;

        string messageKey = "Popup_FortuneCookie_Content_" + randomValue;
        fortuneMessage = MonoSingleton<ServerDataTable>.Instance.GetLangValue(messageKey);
        MonoSingleton<ServerDataTable>.Instance.SetLangValue(fortuneContent, messageKey);
    }

    public void OnPressClaim()
    {
        StartCoroutine(processShowCookie());
    }

    private IEnumerator OpeningQuest()
    {
        yield return null;

        MonoSingleton<QuestManager>.Instance.GenerateQuests();
        // Closes straight away when no quests were generated, so an empty list is never shown.
        if (MonoSingleton<QuestManager>.Instance.m_QuestUserData.Count == 0)
        {
            OnEventClose();
            yield break;
        }

        ObjButtonChallenge.SetActive(false);
        ObjQuestListGroup.SetActive(true);
        RectQuestListBack.gameObject.SetActive(false);
        ObjBaseQuestList.SetActive(false);

        yield return null;

        // The template row itself becomes row 0, and the loop clones it once per further quest, so
        // three quests give the template plus two clones.
        float baseItemPosX = ObjBaseQuestList.transform.localPosition.x;
        List<GameObject> listObjs = new List<GameObject>();
        listObjs.Add(ObjBaseQuestList);
        for (int i = 1; i < MonoSingleton<QuestManager>.Instance.m_QuestUserData.Count; i++)
        {
            GameObject instance = Instantiate(ObjBaseQuestList);
            listObjs.Add(instance);
        }

        for (int i = 0; i < MonoSingleton<QuestManager>.Instance.m_QuestUserData.Count; i++)
        {
            GameObject instance = listObjs[i];
            if (i > 0)
            {
                // Clones are placed under the template's parent, where row 0 already sits.
                instance.transform.SetParent(ObjBaseQuestList.transform.parent, false);
            }
            // Rows step down 95 units from the template's y, so row 2 sits 190 below it.
            instance.transform.localPosition = new Vector2(baseItemPosX, ObjBaseQuestList.transform.localPosition.y - (95 * i));
            instance.GetComponent<ItemsQuestList>().SetItem(i, MonoSingleton<QuestManager>.Instance.m_QuestUserData[i].index);
            instance.SetActive(false);
            // The waits add up so rows appear one by one: 0.1 s before row 0, 0.34 s before row 1,
            // then 0.58 s before row 2.
            yield return new WaitForSeconds(i * 0.24f + 0.1f);
            instance.SetActive(true);
            // With From(), each row slides from anchored x -220 back to the position just set.
            instance.GetComponent<RectTransform>().DOAnchorPosX(-220f, 0.44f)
                .SetEase(Ease.OutBack)
                .From();
            SoundSFX.Play(SFXIndex.BlockSwap);
        }
        yield return new WaitForSeconds(0.4f);

        RectQuestListBack.gameObject.SetActive(true);
        // With From(), the background grows from y scale 0.7 to its current scale.
        RectQuestListBack.DOScaleY(0.7f, 0.6f).From();
        SoundSFX.Play(SFXIndex.DailyBonusGet);
        // The icon and the "x" count both come from the server table's all-clear reward.
        ImageQuestAllClearRewardIcon.sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite((ServerItemIndex)MonoSingleton<ServerDataTable>.Instance.QuestAllCelarRewardItemIndex);
        TextQuestAllClearRewardCount.text = "x" + MonoSingleton<ServerDataTable>.Instance.QuestAllClearRewardCount;

        yield return new WaitForSeconds(0.5f);

        ObjButtonChallenge.SetActive(true);
        ObjButtonChallenge.transform.DOScale(0.8f, 0.4f)
            .SetEase(Ease.OutBack)
            .From();
        MonoSingleton<LobbyManager>.Instance.ShowLobbyIcon(LobbyIconType.Quest, true);
    }

    private IEnumerator processShowCookie()
    {
        SoundSFX.Play(SFXIndex.FortuneCookie);
		cookieEffectAnim.SetBool ("Show", true);
        touch.SetActive(false);
		claim.enabled = false;
        yield return new WaitForSeconds(4f);
        fortuneContent.gameObject.SetActive(true);
        SetFortuneContent();
        MonoSingleton<AppEventManager>.Instance.SendAppEventFortuneCookieCompleted(fortuneMessage, fortuneIndex);
        yield return new WaitForSeconds(0.6f);
        StartCoroutine(OpeningQuest());
    }

    public void OnPressButtonCancel()
    {
        MonoSingleton<AppEventManager>.Instance.SendAppEventQuestApccept(AppEventManager.QuestAcceptButtonType.CANCEL);
        OnEventClose();
    }

    public void OnPressButtonAccept()
    {
        MonoSingleton<AppEventManager>.Instance.SendAppEventQuestApccept(AppEventManager.QuestAcceptButtonType.ACCEPT);
        OnEventClose();
    }
}
