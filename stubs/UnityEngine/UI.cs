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
    public bool raycastTarget = true;
    public Material material;
    public virtual Color color { get => m_Color; set => m_Color = value; }
    public RectTransform rectTransform => (RectTransform)transform;
    public virtual void SetNativeSize() { }
    public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
}

public abstract class MaskableGraphic : Graphic
{
    public bool maskable = true;
}

public class Text : MaskableGraphic
{
    [SerializeField] protected string m_Text = "";
    public Font font;
    public int fontSize = 14;
    public TextAnchor alignment;
    public bool supportRichText = true;
    public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
}

public class Image : MaskableGraphic
{
    public enum Type { Simple, Sliced, Tiled, Filled }
    [SerializeField] float m_FillAmount = 1;
    public Sprite sprite;
    public Type type;
    public bool preserveAspect;
    public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    public override void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
}

public class RawImage : MaskableGraphic
{
    public Texture texture;
}

public class Selectable : UIBehaviour
{
    [SerializeField] bool m_Interactable = true;
    public Graphic targetGraphic;
    public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

    /// <summary>interactable, and no CanvasGroup above turns interaction off.</summary>
    public virtual bool IsInteractable()
    {
        for (Transform t = transform; t != null && m_Interactable; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled)
            {
                if (!g.interactable)
                    return false;
                if (g.ignoreParentGroups)
                    break;
            }
        return m_Interactable;
    }
}

public class Button : Selectable, IPointerClickHandler
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent { }
    [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
    public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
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
    public Graphic graphic;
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
    public bool isOn { get => m_IsOn; set => Set(value, true); }
    public void SetIsOnWithoutNotify(bool value) => Set(value, false);

    void Set(bool value, bool sendCallback)
    {
        if (m_IsOn == value)
            return;
        m_IsOn = value;
        if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
        {
            m_IsOn = true;
            m_Group.NotifyToggleOn(this, sendCallback);
        }
        if (sendCallback)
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

    public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
    {
        foreach (Toggle t in m_Toggles.ToArray())
            if (t != toggle)
                Off(t, sendCallback);
    }
    static void Off(Toggle t, bool sendCallback) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
    public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);
    public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);
    public void SetAllTogglesOff(bool sendCallback = true)
    {
        bool old = allowSwitchOff;
        allowSwitchOff = true;
        foreach (Toggle t in m_Toggles.ToArray())
            Off(t, sendCallback);
        allowSwitchOff = old;
    }
}

public class Slider : Selectable
{
    [Serializable]
    public class SliderEvent : UnityEvent<float> { }
    [SerializeField] float m_Value;
    public float minValue, maxValue = 1;
    public bool wholeNumbers;
    public SliderEvent onValueChanged = new SliderEvent();
    public float value { get => m_Value; set => Set(value, true); }
    public float normalizedValue { get => Mathf.InverseLerp(minValue, maxValue, m_Value); set => this.value = Mathf.Lerp(minValue, maxValue, value); }
    public void SetValueWithoutNotify(float input) => Set(input, false);

    void Set(float input, bool sendCallback)
    {
        float v = Mathf.Clamp(input, minValue, maxValue);
        v = wholeNumbers ? Mathf.Round(v) : v;
        if (m_Value == v)
            return;
        m_Value = v;
        if (sendCallback)
            onValueChanged.Invoke(v);
    }
}

public class Dropdown : Selectable, IPointerClickHandler
{
    [Serializable]
    public class OptionData
    {
        public string text;
        public Sprite image;
        public OptionData() { }
        public OptionData(string text) { this.text = text; }
        public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
    }
    [Serializable]
    public class DropdownEvent : UnityEvent<int> { }

    [SerializeField] List<OptionData> m_Options = new List<OptionData>();
    [SerializeField] int m_Value;
    public Text captionText;
    public Image captionImage;
    public DropdownEvent onValueChanged = new DropdownEvent();

    public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
    public int value { get => m_Value; set => Set(value, true); }
    public void SetValueWithoutNotify(int input) => Set(input, false);

    void Set(int input, bool sendCallback)
    {
        if (input == m_Value || m_Options.Count == 0)
            return;
        m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
        RefreshShownValue();
        if (sendCallback)
            onValueChanged.Invoke(m_Value);
    }

    public void RefreshShownValue()
    {
        OptionData data = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : null;
        if (captionText != null)
            captionText.text = data?.text ?? "";
        if (captionImage != null)
            captionImage.sprite = data?.image;
    }
    public void AddOptions(List<string> list) { m_Options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
    public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
    protected override void Start() => RefreshShownValue();
    public virtual void OnPointerClick(PointerEventData eventData) { }
}

/// <summary>Types text in the stand-in through Type (the player's "tap &lt;path&gt; &lt;text&gt;").</summary>
public class InputField : Selectable
{
    [Serializable]
    public class SubmitEvent : UnityEvent<string> { }
    [Serializable]
    public class OnChangeEvent : UnityEvent<string> { }
    [SerializeField] string m_Text = "";
    public Text textComponent;
    public int characterLimit;
    public SubmitEvent onEndEdit = new SubmitEvent();
    public OnChangeEvent onValueChanged = new OnChangeEvent();
    public string text
    {
        get => m_Text;
        set
        {
            value = characterLimit > 0 && value?.Length > characterLimit ? value.Substring(0, characterLimit) : value ?? "";
            if (m_Text == value)
                return;
            m_Text = value;
            if (textComponent != null)
                textComponent.text = value;
            onValueChanged.Invoke(value);
        }
    }
    /// <summary>Host API: types text into the field and ends the edit (onValueChanged, then onEndEdit).</summary>
    public void Type(string value)
    {
        text = value;
        onEndEdit.Invoke(m_Text);
    }
}

/// <summary>No layout: horizontal normalized position = -content.x / (content width - view width); vertical =
/// 1 - content.y / (content height - view height). velocity is kept, not applied.</summary>
public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Serializable]
    public class ScrollRectEvent : UnityEvent<Vector2> { }
    public RectTransform content, viewport;
    public bool horizontal = true, vertical = true, inertia = true;
    public ScrollRectEvent onValueChanged = new ScrollRectEvent();
    public Vector2 velocity { get; set; }
    Vector2 Range => content == null ? Vector2.zero : new Vector2(Math.Max(0, content.sizeDelta.x - View.sizeDelta.x), Math.Max(0, content.sizeDelta.y - View.sizeDelta.y));
    RectTransform View => viewport != null ? viewport : (RectTransform)transform;

    public Vector2 normalizedPosition
    {
        get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
        set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
    }
    public float horizontalNormalizedPosition { get => Range.x > 0 ? -content.anchoredPosition.x / Range.x : 0; set => SetNormalizedPosition(value, 0); }
    public float verticalNormalizedPosition { get => Range.y > 0 ? 1 - content.anchoredPosition.y / Range.y : 0; set => SetNormalizedPosition(value, 1); }

    protected virtual void SetNormalizedPosition(float value, int axis)
    {
        if (content == null)
            return;
        Vector2 p = content.anchoredPosition;
        if (axis == 0 && horizontal)
            p.x = -value * Range.x;
        if (axis == 1 && vertical)
            p.y = (1 - value) * Range.y;
        if (p != content.anchoredPosition)
        {
            content.anchoredPosition = p;
            onValueChanged.Invoke(normalizedPosition);
        }
    }
    public virtual void StopMovement() => velocity = Vector2.zero;
    public virtual void OnBeginDrag(PointerEventData eventData) { }
    public virtual void OnDrag(PointerEventData eventData) { }
    public virtual void OnEndDrag(PointerEventData eventData) { }
    public float decelerationRate = 0.135f;
    /// <summary>Inertia as Unity's: the velocity decays each frame and stops below 1 (the content is not moved).</summary>
    protected virtual void LateUpdate() => velocity = inertia && velocity.magnitude >= 1 ? velocity * (float)Math.Pow(decelerationRate, Time.unscaledDeltaTime) : Vector2.zero;
}

public class CanvasScaler : UIBehaviour
{
    public Vector2 referenceResolution = new Vector2(800, 600);
    public float matchWidthOrHeight, scaleFactor = 1;
}

public class LayoutElement : UIBehaviour
{
    public bool ignoreLayout;
    public float preferredWidth = -1, preferredHeight = -1;
}

public class HorizontalLayoutGroup : UIBehaviour { public float spacing; }
public class VerticalLayoutGroup : UIBehaviour { public float spacing; }
public class GridLayoutGroup : UIBehaviour { public Vector2 cellSize = new Vector2(100, 100), spacing; }
public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
