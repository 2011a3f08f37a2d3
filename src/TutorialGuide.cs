/*
 * Runs a step-by-step in-board tutorial guide from the current map's listTutorialGuide. StartGuide
 * locks orientation and resets to step 0. A coroutine copies the game UI canvas scaling and waits
 * a frame, then builds highlight masks over the step's board slots. Each step can also define a
 * control pair; when all four coordinates are set, a cursor is created, and swap blockers are
 * placed everywhere except the control positions. NextGuide destroys the current masks and builds
 * the next step's masks. After the last step it ends the guide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutorialGuide : MonoBehaviour
{
    public Canvas CurrentCanvas;
    /// <summary>
    /// Shared by MakeMaskObject, IsThereControlGuide and GetCurrentTutorialGuide, which all index
    /// listTutorialGuide with it, so the list must be non-empty when StartGuide runs.
    /// </summary>
    private int currentGuideIndex;
    public bool isGuidePlaying = false;

    public GameObject prefabMask;

    // 튜브 2컷시 자동으로 조정을 위해 필요함..
    private UnityEngine.UI.CanvasScaler CurrentCanvasScaler;

    public GameObject ObjEnableChecker;

    /// <summary>
    /// Holds the masks of the current step only; NextGuide destroys and clears them before building
    /// the next set.
    /// </summary>
    List<GameObject> listMask = new List<GameObject>();

    public void StartGuide()
    {
        Utils.DeviceOrientationLock(true);
        isGuidePlaying = true;
        currentGuideIndex = 0;
        gameObject.SetActive(true);
        ObjEnableChecker.SetActive(false);
        StartCoroutine(ProcessStartGuide());
    }

    /// <summary>
    /// The canvas scaler settings are copied from the game UI panel so masks line up with that UI's
    /// scale and reference resolution.
    /// </summary>
    IEnumerator ProcessStartGuide()
    {
        // 해당 캔버스를 게임 카메라에 연결.
        CurrentCanvasScaler = this.GetComponent<UnityEngine.UI.CanvasScaler> ();
        CurrentCanvas.worldCamera = GameMain.main.UIGameCamera;

        // 사이즈 조절.
        CanvasScaler fromCanvasScaler = CPanelGameUI.Instance.gameObject.GetComponent<CanvasScaler>();
        if (fromCanvasScaler != null && CurrentCanvasScaler != null)
        {
            CurrentCanvasScaler.scaleFactor = fromCanvasScaler.scaleFactor;
            CurrentCanvasScaler.matchWidthOrHeight = fromCanvasScaler.matchWidthOrHeight;
            CurrentCanvasScaler.referenceResolution = fromCanvasScaler.referenceResolution;
        }

        // Enabling the canvas and building the first masks wait one frame, after the scaler values
        // are copied.
        yield return null;

        CurrentCanvas.enabled = true;
        Utils.SetLayers(gameObject, GameMain.main.UIGameCamera.gameObject.layer);

        MakeMaskObject();
    }

    public void NextGuide()
    {
        currentGuideIndex++;
        // Past the last step it unlocks orientation, lifts every swap blocker, hides the guide and drops
        // its masks.
        if (MapData.main.CurrentMapBoardData.listTutorialGuide.Count <= currentGuideIndex)
        {
            Utils.DeviceOrientationLock(false);

            isGuidePlaying = false;
            BoardManager.main.ReleaseAllSwapBlocker();
            CurrentCanvas.enabled = false;
            gameObject.SetActive(false);
            RemoveAllHighlight();
            listMask.Clear();
            return;
        }

        // Destroy only marks the objects for destruction at the end of the frame, so the list is
        // cleared separately here.
        foreach (GameObject go in listMask)
        {
            Destroy(go);
        }
        listMask.Clear();

        MakeMaskObject();
    }

    /// <summary>
    /// Each highlight cell gets one mask. The control guide and swap blockers are then set up for
    /// the same step.
    /// </summary>
    private void MakeMaskObject()
    {
        MapDataTutorialGuide tutoGuide = MapData.main.CurrentMapBoardData.listTutorialGuide[currentGuideIndex];
        foreach (BoardPosition bp in tutoGuide.TutoHighlight)
        {
            GameObject newMask = Instantiate(prefabMask);
            newMask.SetActive(true);
            newMask.transform.SetParent(gameObject.transform);
            // The slot's world position goes through the main camera's viewport into the UI
            // camera's world space, so the mask sits over the board slot on the UI canvas.
            newMask.transform.position = GameMain.main.UIGameCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(BoardManager.main.GetSlotPosition(bp.x, bp.y)));
            // Local z is zeroed so the mask lies in the canvas plane, whatever depth the viewport
            // conversion produced.
            newMask.transform.localPosition = new Vector3(newMask.transform.localPosition.x, newMask.transform.localPosition.y, 0);
            // Portrait uses 1.4 times unit scale; any other orientation value uses 2.0.
            if(MonoSingleton<UIManager>.Instance.CurrentOrientationLandscapeOrPortrait == ScreenOrientation.Portrait)
            {
                newMask.transform.localScale = Vector3.one * 1.4f;
            }
            else
            {
                newMask.transform.localScale = Vector3.one * 2.0f;
            }

            listMask.Add(newMask);
        }

        // ControlHandlePair가 이쓰면.. 커서를 처리함.
        if (IsThereControlGuide())
        {
            BoardManager.main.CreateTutorialGuideCursor(tutoGuide.TutoControl1, tutoGuide.TutoControl2);
        }

        // TutoControl1/2 위치를 제외하고 스왑블로커를 설치.
        BoardManager.main.SwapBlockerExceptControlPart(tutoGuide.TutoControl1, tutoGuide.TutoControl2);
    }

    /// <summary>
    /// Only highlight-only steps advance here. A step with a control pair is not advanced by this
    /// method, and calls while no guide is playing are ignored.
    /// </summary>
    public void NextGuideWhenOnlyHighlightGuide()
    {
        if(!isGuidePlaying)
        {
            return;
        }

        if(!IsThereControlGuide())
        {
            NextGuide();
        }
    }

    /// <summary>
    /// A coordinate of -1 marks "no control". All four values must differ from -1 for the step to
    /// count as a control step, so one -1 anywhere makes it highlight-only.
    /// </summary>
    public bool IsThereControlGuide()
    {
        MapDataTutorialGuide tutoGuide = MapData.main.CurrentMapBoardData.listTutorialGuide[currentGuideIndex];

        if (
            tutoGuide.TutoControl1.x != -1
            && tutoGuide.TutoControl1.y != -1
            && tutoGuide.TutoControl2.x != -1
            && tutoGuide.TutoControl2.y != -1
            )
        {
            return true;
        }
        return false;
    }

    public MapDataTutorialGuide GetCurrentTutorialGuide()
    {
        return MapData.main.CurrentMapBoardData.listTutorialGuide[currentGuideIndex];
    }

    /// <summary>
    /// The masks are destroyed but the list is not cleared here; NextGuide clears it after calling
    /// this on the final step.
    /// </summary>
    public void RemoveAllHighlight()
    {
        foreach (GameObject go in listMask)
        {
            Destroy(go);
        }
    }
}
