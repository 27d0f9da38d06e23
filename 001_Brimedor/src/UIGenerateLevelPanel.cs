/*
 * Builds a generated level from a typed power level and the templates chosen in the template
 * panel, then opens army selection with it. Play fades the game out, waits for army selection to
 * load and only then switches to the off state.
 */
using System.Collections;
using Brimedor.StateMachine;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

public class UIGenerateLevelPanel : MonoBehaviour
{
    [SerializeField] UITemplatePanel templatePanel;
    [SerializeField] InputField powerlevelInputField;
    [SerializeField] Text supplyCostText;

    [SerializeField] FSMState off;

    void Start()
    {
        templatePanel.OnSelectedTemplateChanged.AddListener(OnValuesChanged);
        // Recalculates only after editing ends, not on each keystroke.
        powerlevelInputField.onEndEdit.AddListener(text => OnValuesChanged());
    }

    void OnValuesChanged()
    {
        supplyCostText.text = "Unknown Supply";
    }

    public void Play()
    {
        StartCoroutine(OpenArmySelection());
    }

    private IEnumerator OpenArmySelection()
    {
        // The fade finishes before the level is built or the scene loads.
        yield return Singleton<FadeToBlack>.Instance.HideGame();

        LevelRule level = CreateLevelRule();
        yield return Brimedor.SceneService.LoadArmySelection(this, Templates.Instance.GenerateLevel(level, 0), null, null);

        FSMService.Go(off);
    }

    LevelRule CreateLevelRule()
    {
        int powerlevel = 0;
        // A failed parse leaves 0, which the clamp raises to 1; an input of 250 becomes 100.
        int.TryParse(powerlevelInputField.text, out powerlevel);
        powerlevel = Mathf.Clamp(powerlevel, 1, 100);

        return new LevelRule
        {
            Name = "GeneratedLevel",
            PowerLevel = powerlevel,
            Templates = templatePanel.SelectedTemplates
        };
    }
}
