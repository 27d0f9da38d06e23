/*
 * Dropdown for one template layer. Setting Layer relabels it with the layer's enum name and
 * refills the options with the names of every level template on that layer, selecting the first.
 */
using System.Linq;
using Polyglot;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

public class UILayerComboBox : MonoBehaviour
{
    [SerializeField] Dropdown dropdown;
    [SerializeField] LocalizedText layerNameText;

    TemplateLayer layer;

    public Dropdown Dropdown
    {
        get { return dropdown; }
    }

    /// <summary>
    /// Finds the child dropdown and the child named "Description Label"; UITemplatePanel calls this
    /// right after AddComponent, before setting Layer.
    /// </summary>
    public void Reset()
    {
        dropdown = GetComponentInChildren<Dropdown>();
        layerNameText = transform.FindChild("Description Label").GetComponent<LocalizedText>();
    }

    public TemplateLayer Layer
    {
        get { return layer; }
        set
        {
            layer = value;
            UpdateComboBox();
        }
    }

    public string TemplateName
    {
        // Null when the layer has no templates, so the template panel can leave that layer out.
        get { return dropdown.options.Count > 0 ? dropdown.options[dropdown.value].text : null; }
    }

    void UpdateComboBox()
    {
        layerNameText.Key = System.Enum.GetName(typeof(TemplateLayer), Layer);

        var templates = Rules.LevelTemplates.Values
            .Where(rule => rule.Layer == layer)
            .Select(rule => rule.Name)
            .ToList();

        dropdown.options.Clear();

        // With no templates the box is disabled and shows N/A, and TemplateName then returns null.
        if (templates.Count == 0)
        {
            dropdown.interactable = false;
            dropdown.captionText.text = "N/A";
        }
        else
        {
            dropdown.interactable = true;
            for (int i = 0; i < templates.Count; i++)
            {
                string s = templates[i];
                dropdown.options.Add(new Dropdown.OptionData{text = s});
            }
            // Selecting index 0 and setting the caption by hand keeps the shown text in step with
            // the refilled options.
            dropdown.value = 0;
            dropdown.captionText.text = templates[0];
        }
    }
}
