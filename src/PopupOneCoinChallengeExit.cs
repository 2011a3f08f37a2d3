/*
 * Exit popup for the one-coin challenge dungeon. Start marks each level below the current one as
 * cleared, then uses the event and dungeon state to choose between a time-over view and a normal
 * exit view. Update rewrites the remaining dungeon time every frame, and OK plays a click and
 * closes.
 */
using UnityEngine;

using UnityEngine.UI;

public class PopupOneCoinChallengeExit : Popup
{
    public Text textDungeonRemainTime;  // 던전 남은 시간
    public GameObject ObjOCCTimeIsOver;
    public GameObject ObjNormalExit;


    public Text textDescription;

    private int remainSec;

    public GameObject[] ObjsClearEffect = new GameObject[ContentsEventManager.MaxOCCLevelCount];

    public override void Start()
    {
        base.Start();

        // ObjsClearEffect needs at least MaxOCCLevelCount entries. With current level 3, slots 0
        // and 1 light up and the rest stay off.
        for (int i = 0; i < ContentsEventManager.MaxOCCLevelCount; i++)
        {
            ObjsClearEffect[i].SetActive(false);
            if (i < MonoSingleton<ContentsEventManager>.Instance.OCCGetCurrentLevel() - 1)
            {
                ObjsClearEffect[i].SetActive(true);
            }
        }

        if (!MonoSingleton<ContentsEventManager>.Instance.IsOpeningOCCDungeon() || !MonoSingleton<ContentsEventManager>.Instance.IsStartedOneCoinChallengeEvent())
        {
            // When both checks fail, the event-not-started text wins because it is tested first.
            if(!MonoSingleton<ContentsEventManager>.Instance.IsStartedOneCoinChallengeEvent())
            {
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(textDescription, "OneCoin_TokenTimeOverDesc");
            }
            else if(!MonoSingleton<ContentsEventManager>.Instance.IsOpeningOCCDungeon())
            {
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(textDescription, "OneCoin_TimeOverDesc");
            }

            ObjOCCTimeIsOver.SetActive(true);
            ObjNormalExit.SetActive(false);
        }
        else
        {
            ObjOCCTimeIsOver.SetActive(false);
            ObjNormalExit.SetActive(true);
        }
    }

    private void Update()
    {
        remainSec = MonoSingleton<ContentsEventManager>.Instance.GetOCCDungeonRemainTime();

        textDungeonRemainTime.text = Utils.GetTimeFormat(remainSec);
    }

    public void OnPressButtonOK()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);

        OnEventClose();
    }

    
}
