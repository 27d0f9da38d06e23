/*
 * Builds a panel of UI controls at runtime by instantiating prefabs under a layout transform,
 * wiring the given callbacks and filling in labels. Subclasses call the protected Add methods.
 * Each one goes through CreateItem, which parents the new instance and records its root in items
 * so that DestroyItems can empty the panel before it is rebuilt. Labels are written by
 * UpdateLabelText and UpdateComponentLabel, which look for a child named "Description Label" on
 * the control or on its parent. They set a Polyglot.LocalizedText key when one is present and raw
 * Text otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UGUIComponentPanel<T> : Singleton<T> where T : class
{
    #region Fields

    [SerializeField]
    Transform layout;

    [SerializeField]
    GameObject titlePrefab;
    [SerializeField]
    GameObject sliderPrefab;
    [SerializeField]
    GameObject togglePrefab;

    [SerializeField]
    GameObject buttonPrefab;

    [SerializeField]
    GameObject popupPrefab;
    [SerializeField]
    GameObject labelPrefab;

    [SerializeField]
    GameObject inputPrefab;

    [SerializeField]
    GameObject separatorPrefab;

    /// <summary>
    /// Holds the root object of every instance made by CreateItem, not the returned component, so
    /// DestroyItems removes whole prefab instances.
    /// </summary>
    List<GameObject> items = new List<GameObject>();

    #endregion

    #region Properties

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

    public GameObject SeparatorPrefab
    {
        get { return separatorPrefab; }
        set { separatorPrefab = value; }
    }

    public GameObject TitlePrefab
    {
        get { return titlePrefab; }
        set { titlePrefab = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Null entries are skipped, covering instances already destroyed elsewhere. The list is
    /// cleared in every case, so calling this twice in a row is harmless.
    /// </summary>
    public void DestroyItems()
    {
        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            if (item != null)
            {
                PoolService.Destroy(item);
            }
        }

        items.Clear();
    }
    
    protected GameObject CreateItem(GameObject prefab)
    {
        var go = Instantiate(prefab);
        var tr = go.transform;
        // Passing false keeps the prefab's local position, rotation and scale under Layout rather
        // than preserving its world placement.
        tr.SetParent(Layout, false);

        items.Add(go);

        return go;
    }

    /// <summary>
    /// GetComponentInChildren searches the instance root first and then its descendants, returning
    /// the first K found, or null if there is none. Only the root object is recorded in items.
    /// </summary>
    protected K CreateItem<K>(GameObject prefab) where K : Component
    {
        var go = Instantiate(prefab);
        // The component is looked up before the instance is parented; parenting does not change
        // which component is found.
        var component = go.GetComponentInChildren<K>();
        var tr = go.transform;
        tr.SetParent(Layout, false);

        items.Add(go);

        return component;
    }

    protected GameObject AddSeparator()
    {
        return CreateItem(SeparatorPrefab);
    }

    protected Polyglot.LocalizedText AddTitle(string labelKey)
    {
        var title = CreateItem<Polyglot.LocalizedText>(TitlePrefab);
        title.Key = labelKey;

        return title;
    }

    protected Text AddLabel(string labelKey, string textKey)
    {
        return AddLabel(LabelPrefab, labelKey, textKey);
    }

    /// <summary>
    /// The row's description label gets labelKey. A child named "Text" gets textKey, as a
    /// localization key if that child has LocalizedText, otherwise as literal text. Either way the
    /// Text component of that child is returned.
    /// </summary>
    protected Text AddLabel(GameObject prefab, string labelKey, string textKey)
    {
        // Create the new item
        var go = CreateItem(prefab);
        var tr = go.transform;
        UpdateComponentLabel(tr, labelKey);

        // Update the value
        var textChild = TransformHelper.FindAnyChild(tr, "Text");
        var localized = textChild.GetComponent<Polyglot.LocalizedText>();
        if (localized)
        {
            localized.Key = textKey;
        }
        else
        {
            var text = textChild.GetComponent<Text>();
            text.text = textKey;
        }
        
        return textChild.GetComponent<Text>();
    }

    protected void AddItem(string labelKey, GameObject prefab)
    {
        var go = CreateItem(prefab);
        // The label is searched on the new root itself, then on its parent, which here is Layout.
        UpdateLabelText(go.transform, labelKey);
    }

    /// <summary>
    /// Min, max and wholeNumbers are set before value so the default is clamped or rounded against
    /// the new range rather than the prefab's. The listener is added last, so setting the default
    /// does not invoke the callback.
    /// </summary>
    protected void AddSlider(string labelKey, UnityEngine.Events.UnityAction<float> callback, float defaultValue = 0, float minValue = 0, float maxValue = 1, bool wholeNumbers = false)
    {
        // Create the new item
        var slider = CreateItem<Slider>(SliderPrefab);

        // Update the initial value
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        slider.wholeNumbers = wholeNumbers;
        slider.value = defaultValue;
        slider.onValueChanged.AddListener(callback);

        UpdateLabelText(slider, labelKey);
    }

    protected void AddIntInput(string labelKey, UnityEngine.Events.UnityAction<string> callback, string placeholder = "", bool interactable = true)
    {
        // Add the input
        var input = AddInput(labelKey, callback, placeholder, interactable);

        // Update the input type
        input.characterValidation = InputField.CharacterValidation.Integer;
    }

    /// <summary>
    /// The callback fires on end of edit, not on every keystroke. The placeholder is read from a
    /// direct child named "Placeholder" of the InputField's transform.
    /// </summary>
    protected InputField AddInput(string labelKey, UnityEngine.Events.UnityAction<string> callback, string placeholder = "", bool interactable = true)
    {
        // Create the new item
        var input = CreateItem<InputField>(InputPrefab);
        input.interactable = interactable;
        input.onEndEdit.AddListener(callback);

        // Update the initial value
        var tr = input.transform;
        tr.FindChild("Placeholder").GetComponent<Text>().text = placeholder;

        UpdateLabelText(input, labelKey);

        return input;
    }

    protected void AddToggle(string labelKey, UnityEngine.Events.UnityAction<bool> callback, bool isToggled = false)
    {
        // Create the new item
        var toggle = CreateItem<Toggle>(TogglePrefab);
        if (toggle != null)
        {
            // Update the initial value
            toggle.isOn = isToggled;

            toggle.onValueChanged.AddListener(callback);

            UpdateLabelText(toggle, labelKey);
        }
        else
        {
            Log.WarnNullRef("GUI", "Could not find UIToggle on " + TogglePrefab, TogglePrefab);
        }
    }

    /// <summary>
    /// Options are appended to whatever the prefab already holds. The selected index comes from
    /// items.IndexOf, which is -1 when itemSelected is absent. The caption is written directly with
    /// itemSelected.
    /// </summary>
    protected virtual Dropdown AddDropdown(string labelKey, List<string> items, UnityEngine.Events.UnityAction<int> callback, string itemSelected)
    {
        var dropdown = CreateItem<Dropdown>(PopupPrefab);
        if (dropdown != null)
        {
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                dropdown.options.Add(new Dropdown.OptionData { text = item });
            }

            dropdown.value = items.IndexOf(itemSelected);
            dropdown.captionText.text = itemSelected;
            // Attached after value is set, so choosing the initial item does not call the
            // callback.
            dropdown.onValueChanged.AddListener(callback);

            UpdateLabelText(dropdown, labelKey);
        }
        else
        {
            Log.WarnNullRef("GUI", "Could not find Dropdown on " + PopupPrefab, PopupPrefab);
        }

        return dropdown;
    }

    protected Button AddButton(string labelKey, string buttonLabelKey, UnityEngine.Events.UnityAction callback, bool interactable = true)
    {
        return AddButton(ButtonPrefab, labelKey, buttonLabelKey, callback, interactable);
    }

    protected Button AddButton(GameObject prefab, string labelKey, string buttonLabelKey, UnityEngine.Events.UnityAction callback, bool interactable = true)
    {
        var button = CreateItem<Button>(prefab);
        button.interactable = interactable;
        button.onClick.AddListener(callback);

        UpdateLabelText(button, labelKey);

        // The search includes the button's own object. If neither LocalizedText nor Text exists,
        // the prefab's button text is left as is.
        var localized = button.GetComponentInChildren<Polyglot.LocalizedText>();
        if (localized != null)
        {
            localized.Key = buttonLabelKey;
        }
        else
        {
            var text = button.GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = buttonLabelKey;
            }
        }

        return button;
    }

    /// <summary>
    /// When the component itself carries LocalizedText, nothing is changed. Otherwise the
    /// component's transform is tried, then its parent. For example, a Slider nested one level
    /// inside the row prefab finds "Description Label" as a sibling under the row root.
    /// </summary>
    protected void UpdateLabelText(Component component, string labelKey)
    {
        var localized = component.GetComponent<Polyglot.LocalizedText>();
        if (localized == null)
        {
            // Search this component for a localized key
            var tr = component.transform;
            if (!(UpdateComponentLabel(tr, labelKey)))
            {
                // Search siblings for key
                tr = tr.parent;
                UpdateComponentLabel(tr, labelKey);
            }
        }
    }

    /// <summary>
    /// Returns true as soon as a "Description Label" child exists, even if it has neither
    /// LocalizedText nor Text. It returns false only for a null transform or a missing child, which
    /// is what lets UpdateLabelText fall back to the parent.
    /// </summary>
    static bool UpdateComponentLabel(Transform componentTransform, string labelKey)
    {
        if (componentTransform != null)
        {
            var description = componentTransform.FindChild("Description Label");
            if (description != null)
            {
                var localized = description.GetComponent<Polyglot.LocalizedText>();
                if (localized != null)
                {
                    localized.Key = labelKey;
                    return true;
                }

                var text = description.GetComponent<Text>();
                if (text != null)
                {
                    text.text = labelKey;
                }

                return true;
            }
        }

        return false;
    }

    #endregion
}
