// Stand-in for Unity's engine: UnityEngine.UI selectables (Selectable, Button, Toggle, ToggleGroup, Slider, InputField, Dropdown, ScrollRect).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
		public Animator animator { get { return GetComponent<Animator>(); } }
		public bool interactable
		{
			get { return m_Interactable; }
			set { if (m_Interactable == value) return; m_Interactable = value; DoStateTransition(currentSelectionState, false); }
		}
		/// <summary>
		/// Only Normal or Disabled; the pointer never brings Highlighted, Pressed or Selected, as
		/// it does in Unity.
		/// </summary>
		protected SelectionState currentSelectionState { get { return IsInteractable() ? SelectionState.Normal : SelectionState.Disabled; } }

		// Parent canvas groups can switch interaction off, up to one that ignores its parents.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			for (var t = transform; t != null; t = t.parent)
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled) continue;
					if (!group.interactable) return false;
					if (group.ignoreParentGroups) return true;
				}
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			DoStateTransition(currentSelectionState, true);
		}

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (m_TargetGraphic != null)
				m_TargetGraphic.CrossFadeColor(state == SelectionState.Disabled ? new Color(0.78f, 0.78f, 0.78f, 0.5f) : Color.white, instant ? 0f : 0.1f, true, true);
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// The pointer button is not checked; Unity's Button reacts only to the left one.
			if (IsActive() && IsInteractable())
				m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }
		public bool isOn { get { return m_IsOn; } set { Set(value); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			if (setMemberValue)
				m_Group = newGroup;
			if (newGroup != null && IsActive())
			{
				newGroup.RegisterToggle(this);
				if (isOn)
					newGroup.NotifyToggleOn(this);
			}
		}

		void Set(bool value)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			// A group that may not be all off keeps this one on and turns the others off.
			if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
			{
				m_IsOn = true;
				m_Group.NotifyToggleOn(this);
			}
			onValueChanged.Invoke(m_IsOn);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// As with Button, any pointer button toggles, where Unity takes only the left one.
			if (IsActive() && IsInteractable())
				isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
		public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }

		public void NotifyToggleOn(Toggle toggle)
		{
			if (toggle == null || !m_Toggles.Contains(toggle))
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
			foreach (var other in m_Toggles.ToArray())
				if (other != toggle)
					other.isOn = false;
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
		public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers)
				v = Mathf.Round(v);
			if (m_Value == v)
				return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}
	}

	public class InputField : Selectable
	{
		public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] CharacterValidation m_CharacterValidation;
		[SerializeField] int m_CharacterLimit;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public OnValidateInput onValidateInput { get; set; }
		public CharacterValidation characterValidation { get { return m_CharacterValidation; } set { m_CharacterValidation = value; } }
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// Set text goes through the validator and the limit, as typed text does.
		public string text
		{
			get { return m_Text; }
			set
			{
				if (m_Text == value)
					return;
				// Newlines and tabs are kept, where Unity's default single-line field strips them.
				value = (value ?? string.Empty).Replace("\0", string.Empty);
				var validator = onValidateInput ?? (m_CharacterValidation != CharacterValidation.None ? Validate : null);
				int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
				if (validator == null)
					m_Text = value.Substring(0, count);
				else
				{
					m_Text = string.Empty;
					for (int i = 0; i < count; i++)
					{
						char c = validator(m_Text, m_Text.Length, value[i]);
						if (c != 0) m_Text += c;
					}
				}
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		char Validate(string text, int pos, char ch)
		{
			switch (m_CharacterValidation)
			{
				case CharacterValidation.Integer:
				case CharacterValidation.Decimal:
					// char.IsDigit also passes non-ASCII digits, which Unity's check of '0' to '9'
					// refuses.
					if (char.IsDigit(ch)) return ch;
					if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
					if (ch == '.' && m_CharacterValidation == CharacterValidation.Decimal && !text.Contains(".")) return ch;
					return '\0';
				case CharacterValidation.Alphanumeric:
					// Any Unicode letter passes, where Unity allows only ASCII letters and digits.
					return char.IsLetterOrDigit(ch) ? ch : '\0';
				// Name and EmailAddress fall here and accept every character, where Unity
				// restricts both.
				default:
					return ch;
			}
		}
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public string text { get; set; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] Text m_CaptionText;
		[SerializeField] int m_Value;
		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
		public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0)
					return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		void RefreshShownValue()
		{
			if (m_CaptionText != null)
				m_CaptionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : string.Empty;
		}
	}

	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public Vector2 velocity { get; set; }
		/// <summary>
		/// velocity is only stored: nothing moves the content, where Unity's ScrollRect scrolls it
		/// each frame.
		/// </summary>
		public void StopMovement() { velocity = Vector2.zero; }
	}
}
