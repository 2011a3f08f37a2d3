// Stand-in for the Unity engine (uGUI's UnityEngine.EventSystems: event data, handlers, EventSystem, EventTrigger), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems;

public abstract class UIBehaviour : MonoBehaviour
{
    protected virtual void OnEnable() { }
    protected virtual void OnDisable() { }
    public virtual bool IsActive() => isActiveAndEnabled;
}

public interface IEventSystemHandler { }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }

public class BaseEventData
{
    /// <summary>
    /// The event system passed in is dropped, while Unity's BaseEventData keeps it for its
    /// currentInputModule and selectedObject.
    /// </summary>
    public BaseEventData(EventSystem eventSystem) { }
}

public class PointerEventData : BaseEventData
{
    public enum InputButton { Left, Right }
    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    public GameObject pointerPress { get; set; }
    public GameObject pointerEnter { get; set; }
    public Vector2 position { get; set; }
    public int clickCount { get; set; }
    /// <summary>
    /// With no setter, button always stays Left, its default value; Unity's PointerEventData lets
    /// it be set and also has Middle.
    /// </summary>
    public InputButton button { get; }
}

/// <summary>current is the last enabled EventSystem; if none exists at all, reading current creates one
/// (DontDestroyOnLoad). A disabled EventSystem means no UI input: the player refuses taps then.</summary>
public class EventSystem : UIBehaviour
{
    static EventSystem s_Current;
    public static EventSystem current
    {
        get
        {
            if (s_Current == null && FindObjectOfType<EventSystem>(true) == null)
            {
                var go = new GameObject("EventSystem");
                DontDestroyOnLoad(go);
                go.AddComponent<EventSystem>();
            }
            return s_Current;
        }
    }
    /// <summary>Nothing is drawn, so nothing is hit.</summary>
    public bool IsPointerOverGameObject() => false;
    protected override void OnEnable() => s_Current = this;
    /// <summary>
    /// Disabling the current EventSystem leaves current null even while another one stays enabled;
    /// Unity then passes current to one of the others.
    /// </summary>
    protected override void OnDisable() { if (s_Current == this) s_Current = null; }
}

public enum EventTriggerType { PointerClick = 4 }

public class EventTrigger : MonoBehaviour, IPointerClickHandler
{
    [Serializable]
    public class TriggerEvent : UnityEvent<BaseEventData> { }

    [Serializable]
    public class Entry
    {
        public EventTriggerType eventID = EventTriggerType.PointerClick;
        public TriggerEvent callback = new TriggerEvent();
    }

    [SerializeField] List<Entry> m_Delegates;
    public List<Entry> triggers => m_Delegates ??= new List<Entry>();

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        foreach (Entry e in triggers.ToArray())
            if (e.eventID == EventTriggerType.PointerClick)
                e.callback?.Invoke(eventData);
    }
}

public static class ExecuteEvents
{
    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
    public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, e) => h.OnPointerDown((PointerEventData)e);
    public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, e) => h.OnPointerUp((PointerEventData)e);
    public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, e) => h.OnPointerClick((PointerEventData)e);
    public static EventFunction<IBeginDragHandler> beginDragHandler => (h, e) => h.OnBeginDrag((PointerEventData)e);

    /// <summary>Calls functor on target's enabled handlers; exceptions are logged as Unity does.</summary>
    public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
    {
        T[] handlers = CanHandleEvent<T>(target) ? target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray() : new T[0];
        foreach (T h in handlers)
        {
            try { functor(h, eventData); }
            catch (Exception e) { EngineLoop.ReportException(e); }
        }
        return handlers.Length > 0;
    }

    public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
    {
        GameObject go = GetEventHandler<T>(root);
        if (go != null)
            Execute(go, eventData, callbackFunction);
        return go;
    }

    public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler =>
        go != null && go.activeInHierarchy && go.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled);

    public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
    {
        for (Transform t = root?.transform; t != null; t = t.parent)
            if (CanHandleEvent<T>(t.gameObject))
                return t.gameObject;
        return null;
    }
}
