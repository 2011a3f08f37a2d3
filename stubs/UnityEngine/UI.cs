// Stand-in for the Unity engine (uGUI's UnityEngine.UI: components keep their values and fire their events, no drawing), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public abstract class Graphic : UIBehaviour
{
    [SerializeField] protected Color m_Color = Color.white;
    public virtual Color color { get => m_Color; set => m_Color = value; }
}

public class Text : Graphic
{
    [SerializeField] protected string m_Text = "";
    public Font font;
    public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
}

public class Image : Graphic
{
    public Sprite sprite;
}

public class RawImage : Graphic
{
    public Texture texture;
}

public class Selectable : UIBehaviour
{
    [SerializeField] bool m_Interactable = true;
    public bool interactable { get => m_Interactable; set => m_Interactable = value; }

    public virtual bool IsInteractable() => m_Interactable;
}

public class Button : Selectable, IPointerClickHandler
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent { }
    [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
    public ButtonClickedEvent onClick => m_OnClick;
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            m_OnClick.Invoke();
    }
}

public class Toggle : Selectable, IPointerClickHandler
{
    [Serializable]
    public class ToggleEvent : UnityEvent<bool> { }
    [SerializeField] ToggleGroup m_Group;
    [SerializeField] bool m_IsOn;
    public ToggleEvent onValueChanged = new ToggleEvent();

    public ToggleGroup group
    {
        get => m_Group;
        set
        {
            m_Group?.m_Toggles.Remove(this);
            m_Group = value;
            if (m_Group != null && IsActive())
            {
                m_Group.m_Toggles.Add(this);
                if (m_IsOn)
                    m_Group.NotifyToggleOn(this);
            }
        }
    }
    public bool isOn { get => m_IsOn; set => Set(value); }

    void Set(bool value)
    {
        if (m_IsOn == value)
            return;
        m_IsOn = value;
        if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
        {
            m_IsOn = true;
            m_Group.NotifyToggleOn(this);
        }
        onValueChanged.Invoke(m_IsOn);
    }

    protected override void OnEnable() { if (m_Group != null) group = m_Group; }
    protected override void OnDisable() => m_Group?.m_Toggles.Remove(this);
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            isOn = !isOn;
    }
}

public class ToggleGroup : UIBehaviour
{
    [NonSerialized] internal readonly List<Toggle> m_Toggles = new List<Toggle>();
    public bool allowSwitchOff;

    /// <summary>
    /// There is no membership check in this stub, while Unity's NotifyToggleOn throws an
    /// ArgumentException when the toggle is not in the group.
    /// </summary>
    public void NotifyToggleOn(Toggle toggle)
    {
        foreach (Toggle t in m_Toggles.ToArray())
            if (t != toggle)
                t.isOn = false;
    }
    public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);
    public void SetAllTogglesOff()
    {
        bool old = allowSwitchOff;
        allowSwitchOff = true;
        foreach (Toggle t in m_Toggles.ToArray())
            t.isOn = false;
        allowSwitchOff = old;
    }
}

/// <summary>The range is Unity's default, 0..1.</summary>
public class Slider : Selectable
{
    [SerializeField] float m_Value;
    /// <summary>
    /// Setting the value fires no event in this stub, while Unity's Slider invokes onValueChanged
    /// when the value changes.
    /// </summary>
    public float value { get => m_Value; set => m_Value = Math.Clamp(value, 0f, 1f); }
}

public class Dropdown : Selectable, IPointerClickHandler
{
    [Serializable]
    public class OptionData
    {
        public string text;
        public OptionData(string text) { this.text = text; }
    }
    [Serializable]
    public class DropdownEvent : UnityEvent<int> { }

    [SerializeField] List<OptionData> m_Options = new List<OptionData>();
    [SerializeField] int m_Value;
    public DropdownEvent onValueChanged = new DropdownEvent();

    public List<OptionData> options => m_Options;
    public int value { get => m_Value; set => Set(value); }

    void Set(int input)
    {
        if (input == m_Value || m_Options.Count == 0)
            return;
        m_Value = Math.Clamp(input, 0, m_Options.Count - 1);
        onValueChanged.Invoke(m_Value);
    }
    /// <summary>
    /// The body is empty in this stub, while in Unity a click opens the option list.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData) { }
}

/// <summary>Types text in the stand-in through Type (the player's "tap &lt;path&gt; &lt;text&gt;").</summary>
public class InputField : Selectable
{
    [Serializable]
    public class SubmitEvent : UnityEvent<string> { }
    [SerializeField] string m_Text = "";
    public SubmitEvent onEndEdit = new SubmitEvent();
    public string text { get => m_Text; set => m_Text = value ?? ""; }
    /// <summary>Host API: types text into the field and ends the edit (onEndEdit).</summary>
    public void Type(string value)
    {
        text = value;
        onEndEdit.Invoke(m_Text);
    }
}

/// <summary>No layout: horizontal normalized position = -content.x / (content width - view width); vertical =
/// 1 - content.y / (content height - view height). velocity is kept, not applied.</summary>
public class ScrollRect : UIBehaviour
{
    public RectTransform content;
    public Vector2 velocity { get; set; }
    Vector2 Range => content == null ? Vector2.zero : new Vector2(Math.Max(0, content.sizeDelta.x - View.sizeDelta.x), Math.Max(0, content.sizeDelta.y - View.sizeDelta.y));
    RectTransform View => (RectTransform)transform;

    public Vector2 normalizedPosition
    {
        get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
        set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
    }
    public float horizontalNormalizedPosition => Range.x > 0 ? -content.anchoredPosition.x / Range.x : 0;
    public float verticalNormalizedPosition { get => Range.y > 0 ? 1 - content.anchoredPosition.y / Range.y : 0; set => SetNormalizedPosition(value, 1); }

    protected virtual void SetNormalizedPosition(float value, int axis)
    {
        if (content == null)
            return;
        Vector2 p = content.anchoredPosition;
        if (axis == 0)
            p.x = -value * Range.x;
        else
            p.y = (1 - value) * Range.y;
        content.anchoredPosition = p;
    }
    /// <summary>Inertia as Unity's (deceleration rate 0.135): the velocity decays each frame and stops below 1 (the content is not moved).</summary>
    protected virtual void LateUpdate() => velocity = velocity.magnitude >= 1 ? velocity * (float)Math.Pow(0.135, Time.deltaTime) : Vector2.zero;
}

public class CanvasScaler : UIBehaviour
{
    public Vector2 referenceResolution = new Vector2(800, 600);
    /// <summary>
    /// These values are only stored in this stub, while Unity's CanvasScaler uses them to set the
    /// Canvas scale factor.
    /// </summary>
    public float matchWidthOrHeight, scaleFactor = 1;
}
