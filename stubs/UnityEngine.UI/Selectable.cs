// Stand-in for Unity UI controls (UnityEngine.UI.Selectable, Button, Toggle, ToggleGroup, Slider, InputField, SpriteState): state and events, no rendering or input.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        bool m_Interactable = true;
        Graphic m_TargetGraphic;
        SpriteState m_SpriteState;
        protected bool isPointerInside { get; set; }

        public Transition transition { get; set; } = Transition.ColorTint;

        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; UpdateState(); } }

        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; UpdateState(); }
        }

        // A CanvasGroup above with interactable off blocks the control, up to one that ignores its parents.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.interactable)
                        return false;
                    if (g.ignoreParentGroups)
                        break;
                }
            }
            return true;
        }

        protected override void OnEnable() { UpdateState(); }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; UpdateState(); }

        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; UpdateState(); }

        // Sprite swap is the only transition that changes a value the game can read back.
        void UpdateState()
        {
            if (transition != Transition.SpriteSwap || image == null)
                return;
            // Disabled here follows only the interactable flag, not the CanvasGroup check that
            // IsInteractable adds as Unity does, and pressedSprite is never shown, while Unity
            // shows it during a press.
            if (!m_Interactable)
                image.overrideSprite = m_SpriteState.disabledSprite;
            else if (isPointerInside)
                image.overrideSprite = m_SpriteState.highlightedSprite;
            else
                image.overrideSprite = null;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // A null eventData counts as a left click in this stub; Unity reads its button and
            // throws.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleGroup m_Group;

        /// <summary>
        /// Unity fades this graphic in and out with isOn; this stub never touches it.
        /// </summary>
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get { return m_IsOn; } set { Set(value); } }

        public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
        }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
                m_Group.UnregisterToggle(this);
            if (setMemberValue)
                m_Group = newGroup;
            if (newGroup != null && IsActive())
                newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && IsActive())
                newGroup.NotifyToggleOn(this);
        }

        void Set(bool value, bool sendCallback = true)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        protected override void Start() { EnsureValidState(); }

        protected override void OnEnable() { EnsureValidState(); }

        /// <summary>
        /// Unity throws an ArgumentException for a toggle that is not registered in the group; this
        /// stub accepts any toggle.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t == toggle)
                    continue;
                if (sendCallback)
                    t.isOn = false;
                else
                    t.SetIsOnWithoutNotify(false);
            }
        }

        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
            {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0]);
            }
            Toggle first = m_Toggles.FirstOrDefault(t => t.isOn);
            if (first != null)
                NotifyToggleOn(first);
        }

        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float m_MinValue;
        float m_MaxValue = 1f;
        bool m_WholeNumbers;
        protected float m_Value;

        public RectTransform fillRect;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>
        /// Unity also refreshes the fill after a bound changes, but here Set returns early when the
        /// clamped value stays the same. For example, value 0.5 with maxValue raised from 1 to 2
        /// makes normalizedValue 0.25, yet the fill stays at 0.5. The same holds for maxValue and
        /// wholeNumbers.
        /// </summary>
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }

        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }

        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }

        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }

        public float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
            UpdateVisuals();
        }

        float ClampValue(float input)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            return wholeNumbers ? Mathf.Round(newValue) : newValue;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            UpdateVisuals();
            if (sendCallback)
                onValueChanged.Invoke(newValue);
        }

        // Left-to-right fill: the fill rect spans from the left edge to the value.
        void UpdateVisuals()
        {
            if (fillRect == null)
                return;
            fillRect.anchorMin = new Vector2(0f, 0f);
            fillRect.anchorMax = new Vector2(normalizedValue, 1f);
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }

        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }

        public class OnChangeEvent : UnityEvent<string> { }

        protected string m_Text = string.Empty;

        public Text textComponent;
        public Graphic placeholder;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public int characterLimit { get; set; }

        public ContentType contentType { get; set; }

        public LineType lineType { get; set; }

        public bool readOnly { get; set; }

        public char asteriskChar { get; set; } = '*';

        public int caretPosition { get; set; }

        public string text { get { return m_Text; } set { SetText(value, true); } }

        void SetText(string value, bool sendCallback)
        {
            if (text == value)
                return;
            value = (value ?? string.Empty).Replace("\0", string.Empty);
            if (lineType == LineType.SingleLine)
                value = value.Replace("\n", string.Empty).Replace("\t", string.Empty);
            // Unity also drops characters that the content type's validation rejects, such as
            // letters in an IntegerNumber field; this stub applies no validation.
            if (characterLimit > 0 && value.Length > characterLimit)
                value = value.Substring(0, characterLimit);
            m_Text = value;
            caretPosition = Mathf.Min(caretPosition, m_Text.Length);
            if (sendCallback)
                onValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        void UpdateLabel()
        {
            if (placeholder != null)
                placeholder.enabled = string.IsNullOrEmpty(m_Text);
            if (textComponent != null)
                textComponent.text = contentType == ContentType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
        }

        public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; }
    }
}
