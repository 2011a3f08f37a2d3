using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs one of TutorialList's step lists. After its delay a message step opens PopupTutorial with its text
/// (over the open popup for MessageEnableOverlapPopup) and ends when that is skipped; any other step shows the
/// blocker naming the event it waits for and ends on a tap on the blocker (the spot it points at) or when
/// OnEvent reports that event. currentBlockerType is NONE when idle.
/// </summary>
public class TutorialBlockerEvent : MonoBehaviour
{
    public TutorialBlockerType currentBlockerType = TutorialBlockerType.NONE;

    TutorialList tutorialList;
    GameObject objBlocker;
    Text textMessage;
    TutorialBlockerScript currentStep;
    bool stepDone;

    void Awake()
    {
        tutorialList = gameObject.AddComponent<TutorialList>();
        objBlocker = new GameObject("TutorialBlocker");
        objBlocker.transform.SetParent(transform, false);
        objBlocker.AddComponent<Button>().onClick.AddListener(OnTapBlocker);
        GameObject objText = new GameObject("Message");
        objText.transform.SetParent(objBlocker.transform, false);
        textMessage = objText.AddComponent<Text>();
        objBlocker.SetActive(false);
    }

    public void StartBlockerEvent(TutorialBlockerType type)
    {
        List<TutorialBlockerScript> steps = GetSteps(type);
        if (currentBlockerType != TutorialBlockerType.NONE || steps == null)
            return;

        currentBlockerType = type;
        StartCoroutine(RunSteps(steps));
    }

    public void OnEvent(TutorialBlockerEventType eventType)
    {
        if (currentStep != null && !IsMessage(currentStep) && currentStep.eventType == eventType)
            stepDone = true;
    }

    IEnumerator RunSteps(List<TutorialBlockerScript> steps)
    {
        foreach (TutorialBlockerScript step in steps)
        {
            yield return new WaitForSeconds(step.delay);

            currentStep = step;
            stepDone = false;
            if (IsMessage(step))
            {
                PopupTutorial popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupTutorial, step.eventType == TutorialBlockerEventType.MessageEnableOverlapPopup) as PopupTutorial;
                popup.IsTutorialBlockerMessage = true;
                popup.SetForceTutorialPopup(step.nForceTutorialMessageKey, () => stepDone = true);
            }
            else
            {
                textMessage.text = step.eventType + " (" + step.arrowDirection + ")";
                objBlocker.SetActive(true);
            }

            while (!stepDone)
                yield return null;
            objBlocker.SetActive(false);
        }
        currentStep = null;
        currentBlockerType = TutorialBlockerType.NONE;
    }

    void OnTapBlocker()
    {
        if (currentStep != null)
            stepDone = true;
    }

    static bool IsMessage(TutorialBlockerScript step)
    {
        return step.eventType == TutorialBlockerEventType.Message || step.eventType == TutorialBlockerEventType.MessageEnableOverlapPopup;
    }

    List<TutorialBlockerScript> GetSteps(TutorialBlockerType type)
    {
        switch (type)
        {
            case TutorialBlockerType.BuyCoin: return tutorialList.listScriptBuyCoin;
            case TutorialBlockerType.GretelsTreeFirst: return tutorialList.listScriptGretelsTreeFirst;
            default: return null;
        }
    }
}
