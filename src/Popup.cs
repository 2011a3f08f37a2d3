using System;
using UnityEngine;

/// <summary>
/// Base of every popup that PopupManager opens. OK and close both close the popup through
/// PopupManager, which then calls eventClose.
/// </summary>
public class Popup : MonoBehaviour
{
    public Action eventClose;

    public DateTime PopupOpenDateTime;

    public virtual void Start()
    {
    }

    public virtual void OnEnable()
    {
        PopupOpenDateTime = DateTime.Now;
    }

    public virtual void OnEventOK()
    {
        MonoSingleton<PopupManager>.Instance.Close(this);
    }

    public virtual void OnEventClose()
    {
        MonoSingleton<PopupManager>.Instance.Close(this);
    }
}
