/*
 * Builds a list of UI controls at runtime. It instantiates prefabs under a layout transform and
 * wires each one to a caller's callback. Every created object is recorded, so that DestroyItems
 * can release them through PoolService and empty the list. Each Add method creates its control
 * with a CreateItem overload, configures it, adds the listener and then fills the caption.
 * Captions are written to a child called "Description Label", found on the control or its parent,
 * through LocalizedText when present and plain Text otherwise.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;

public class UGUIComponentBehavior : BehaviourExt
{
	[SerializeField] private Transform layout;

	[SerializeField] private GameObject sliderPrefab;
	[SerializeField] private GameObject togglePrefab;
	[SerializeField] private GameObject buttonPrefab;
	[SerializeField] private GameObject popupPrefab;
	[SerializeField] private GameObject labelPrefab;
	[SerializeField] private GameObject inputPrefab;

	/// <summary>
	/// Holds each instance created by either CreateItem overload, until DestroyItems clears the
	/// list.
	/// </summary>
	private readonly List<GameObject> items = new List<GameObject>();

	public Transform Layout
	{
		get { return layout; }
		set { layout = value; }
	}

	public GameObject SliderPrefab
	{
		get { return sliderPrefab; }
		set { sliderPrefab = value; }
	}

	public GameObject TogglePrefab
	{
		get { return togglePrefab; }
		set { togglePrefab = value; }
	}

	public GameObject ButtonPrefab
	{
		get { return buttonPrefab; }
		set { buttonPrefab = value; }
	}

	public GameObject PopupPrefab
	{
		get { return popupPrefab; }
		set { popupPrefab = value; }
	}

	public GameObject LabelPrefab
	{
		get { return labelPrefab; }
		set { labelPrefab = value; }
	}

	public GameObject InputPrefab
	{
		get { return inputPrefab; }
		set { inputPrefab = value; }
	}

	/// <summary>
	/// Destroys the items.
	/// </summary>
	public void DestroyItems()
	{
		for (int i = 0; i < items.Count; i++)
		{
			var item = items[i];
			// Objects already destroyed elsewhere compare equal to null in Unity and are skipped.
			if (item != null)
			{
				PoolService.Destroy(item);
			}
		}
		items.Clear();
	}

	private GameObject CreateItem(GameObject prefab)
	{
		var item = Instantiate(prefab);
		var t = item.transform;
		t.SetParent(Layout, false);
		items.Add(item);
		return item;
	}

	public K CreateItem<K>(GameObject prefab) where K : Component
	{
		var item = Instantiate(prefab);
		// The component is searched on the instance and its children, so K may sit below the root.
		// If none is found, the result is null, but the instance is still parented and recorded.
		var comp = item.GetComponentInChildren<K>();
		var t = item.transform;
		t.SetParent(Layout, false);
		items.Add(item);
		return comp;
	}

	public void AddLabel(string labelKey, string textKey)
	{
		var instance = CreateItem(LabelPrefab);
		var t = instance.transform;
		UpdateComponentLabel(t, labelKey);

		// Expects a child named "Text" directly under the label instance. Its LocalizedText is
		// preferred over plain Text.
		var textChild = t.FindChild("Text");
		var localizeText = textChild.GetComponent<LocalizedText>();

		if (localizeText)
		{
			localizeText.Key = textKey;
		}
		else
		{
			var text = textChild.GetComponent<Text>();
			text.text = textKey;
		}
	}

	public void AddItem(string labelKey, GameObject prefab)
	{
		var instance = CreateItem(prefab);
		var t = instance.transform;
		UpdateLabelText(t, labelKey);
	}

	public void AddSlider(string labelKey, UnityEngine.Events.UnityAction<float> callback,
		float defaultValue = 0, float minValue = 0, float maxValue = 1, bool wholeNumbers = false)
	{
		var component = CreateItem<Slider>(SliderPrefab);
		// Min and max are set before value, so the value is clamped to the new range. Setting 5
		// first under the default 0..1 range would clamp it to 1.
		component.minValue = minValue;
		component.maxValue = maxValue;
		component.wholeNumbers = wholeNumbers;
		component.value = defaultValue;
		component.onValueChanged.AddListener(callback);
		UpdateLabelText(component, labelKey);
	}

	public void AddIntInput(string labelKey, UnityEngine.Events.UnityAction<string> callback, string placeholder = "")
	{
		var component = AddInput(labelKey, callback, placeholder);
		// Only integer characters can be entered, but the callback still receives a string.
		component.characterValidation = InputField.CharacterValidation.Integer;
	}

	public InputField AddInput(string labelKey, UnityEngine.Events.UnityAction<string> callback, string placeholder = "")
	{
		var component = CreateItem<InputField>(InputPrefab);
		// The callback fires when editing ends, not on every keystroke.
		component.onEndEdit.AddListener(callback);
		component.transform.FindChild("Placeholder").GetComponent<Text>().text = placeholder;
		UpdateLabelText(component, labelKey);
		return component;
	}

	public void AddToggle(string labelKey, UnityEngine.Events.UnityAction<bool> callback, bool isToggled = false)
	{
		var component = CreateItem<Toggle>(TogglePrefab);
		// A prefab without a Toggle only logs a warning. Its instance is still added to the
		// layout.
		if (component != null)
		{
			component.isOn = isToggled;
			component.onValueChanged.AddListener(callback);
			UpdateLabelText(component, labelKey);
		}
		else
		{
			Log.WarnNullRef("GUI", "Could not find UIToggle on " + TogglePrefab, TogglePrefab);
		}
	}

	public virtual Dropdown AddDropdown(string labelKey, List<string> items,
		UnityEngine.Events.UnityAction<int> callback, string itemSelected)
	{
		var component = CreateItem<Dropdown>(PopupPrefab);
		if (component != null)
		{
			// Options are appended to any the prefab already has. The indexes match items only
			// when the prefab starts with no options.
			for (int i = 0; i < items.Count; i++)
			{
				string item = items[i];
				component.options.Add(new Dropdown.OptionData
				{
					text = item
				});
			}
			// IndexOf gives -1 when itemSelected is not in the list. The caption is set to
			// itemSelected directly in either case.
			component.value = items.IndexOf(itemSelected);
			component.captionText.text = itemSelected;
			component.onValueChanged.AddListener(callback);
			UpdateLabelText(component, labelKey);
		}
		else
		{
			Log.WarnNullRef("GUI", "Could not find Dropdown on " + PopupPrefab, PopupPrefab);
		}
		return component;
	}

	public void AddButton(string labelKey, string buttonLabelKey, UnityEngine.Events.UnityAction callback, bool isEnabled = true)
	{
		var component = CreateItem<Button>(ButtonPrefab);
		component.interactable = isEnabled;
		component.onClick.AddListener(callback);
		UpdateLabelText(component, labelKey);
		// The button's own text is found among its children, preferring LocalizedText and falling
		// back to Text.
		var localizeText = component.GetComponentInChildren<LocalizedText>();
		if (localizeText != null)
		{
			localizeText.Key = buttonLabelKey;
		}
		else
		{
			var text = component.GetComponentInChildren<Text>();
			if (text != null)
			{
				text.text = buttonLabelKey;
			}
		}
	}

	/// <summary>
	/// Updates the label text.
	/// </summary>
	/// <param name="component">Component.</param>
	/// <param name="labelKey">Label key.</param>
	protected void UpdateLabelText(Component component, string labelKey)
	{
		// When the component itself carries LocalizedText, nothing is changed. Otherwise the label
		// is looked for on the component's transform, then on its parent. This matters because
		// CreateItem<K> can return a component below the root that holds the label.
		var localizeText = component.GetComponent<LocalizedText>();
		if (localizeText == null)
		{
			var t = component.transform;
			if (!UpdateComponentLabel(t, labelKey))
			{
				//try on parent
				t = t.parent;
				UpdateComponentLabel(t, labelKey);
			}
		}
	}

	/// <summary>
	/// Updates the label text.
	/// </summary>
	/// <param name="componentTransform">Component transform.</param>
	/// <param name="labelKey">Label key.</param>
	private static bool UpdateComponentLabel(Transform componentTransform, string labelKey)
	{
		if (componentTransform != null)
		{
			// Only a child named "Description Label" is accepted as the caption.
			var child = componentTransform.FindChild("Description Label");
			if (child != null)
			{
				var childLocalized = child.GetComponent<LocalizedText>();
				if (childLocalized != null)
				{
					childLocalized.Key = labelKey;
					return true;
				}
				var textComponent = child.GetComponent<Text>();
				if (textComponent != null)
				{
					textComponent.text = labelKey;
				}
				// Returns true whenever that child exists, even if it has neither text component,
				// so no parent fallback is tried then.
				return true;
			}
		}
		return false;
	}
}
