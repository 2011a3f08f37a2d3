/*
 * Failure popup for a one-coin challenge level. SetPopup records whether the dungeon is over and
 * starts an effect that first shows every level below the current one as cleared, then turns them
 * to failed one by one. The exit button reads the recorded flag: it returns to the lobby with a
 * color transition, or reloads the OneCoinChallenge scene.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class PopupOneCoinChallengeFail : Popup
{
    bool DungeonIsOver;

    public GameObject[] ObjsClearEffect = new GameObject[ContentsEventManager.MaxOCCLevelCount];
    public GameObject[] ObjsFailEffect = new GameObject[ContentsEventManager.MaxOCCLevelCount];

    public void SetPopup(bool DungeonEnd)
    {
        int currentLevel = MonoSingleton<ContentsEventManager>.Instance.OCCGetCurrentLevel();
        DungeonIsOver = DungeonEnd;

        StartCoroutine(SetLevelEffect(currentLevel));

       
        
    }

    IEnumerator SetLevelEffect(int level)
    {
        for (int i = 0; i < ContentsEventManager.MaxOCCLevelCount; i++)
        {
            ObjsClearEffect[i].SetActive(false);
            ObjsFailEffect[i].SetActive(false);
        }

        for (int i = 0; i < ContentsEventManager.MaxOCCLevelCount; i++)
        {
            if (i < level - 1)
                ObjsClearEffect[i].SetActive(true);
        }
        // Cleared slots turn to failed from the highest down, 0.333 seconds apart. At level 4,
        // slots 2, 1 and 0 switch in turn; at level 1 the loop never runs.
        for (int i = level - 2; i >= 0; i--)
        {
            yield return new WaitForSeconds(.333f);
            SoundSFX.Play(SFXIndex.OCCLevelFailEffect);
            ObjsFailEffect[i].SetActive(true);
            ObjsClearEffect[i].SetActive(false);
            

        }
    }
   
    public void OnPressButtonExit()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);

        if (DungeonIsOver)
        {
            MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.Lobby, SceneChangeEffect.Color, default(Color));
        }
        else
        {
            MonoSingleton<SceneControlManager>.Instance.LoadScene(SceneType.OneCoinChallenge);
        }
    }
}
