/*
 * Builds one UILayerComboBox per TemplateLayer value each time the rules change while enabled, and
 * reports the selected template names. Any dropdown change raises OnSelectedTemplateChanged, which
 * the level panel listens to.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class UITemplatePanel : MonoBehaviour
{
    [SerializeField] GameObject dropdownPrefab;

    List<UILayerComboBox> dropdowns = new List<UILayerComboBox>();

    public UnityEvent OnSelectedTemplateChanged = new UnityEvent();

    public void OnEnable()
    {
        Rules.AddRulesChangedListener(UpdateList, true);
    }

    public void OnDisable()
    {
        // Deregistering on disable keeps rebuilds from running while the panel is hidden.
        Rules.DeregisterRulesChangedListener(UpdateList);
    }

    void UpdateList()
    {
        // Old combo boxes are destroyed by index from the end; Unity defers Destroy until the end
        // of the frame.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            var child = transform.GetChild(i);
            Destroy(child.gameObject);
        }

        dropdowns.Clear();

        foreach (var layerObject in System.Enum.GetValues(typeof(TrollsModel.Rules.TemplateLayer)))
        {
            if(layerObject == null)
                continue;
            
            GameObject go = TransformHelper.InstantiateChild(transform, dropdownPrefab);
            UILayerComboBox comboBox = go.AddComponent<UILayerComboBox>();
            comboBox.Reset();
            // Registered before Layer is set, so the initial fill also goes through this listener.
            comboBox.Dropdown.onValueChanged.AddListener(s => OnSelectedTemplateChanged.Invoke());
            
            comboBox.Layer = (TrollsModel.Rules.TemplateLayer)layerObject;
            dropdowns.Add(comboBox);
        }
    }

    public List<string> SelectedTemplates
    {
        // Layers without templates are left out, so the list can be shorter than the number of
        // layers.
        get { return dropdowns.Where(comboBox => comboBox.TemplateName != null).Select(comboBox => comboBox.TemplateName).ToList(); }
    }
}
