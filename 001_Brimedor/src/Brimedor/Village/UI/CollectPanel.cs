/*
 * Runs the dialog shown when an upgrade is collected. A caller sets the static Context before the
 * panel opens. Open hides stats and skills, fills the title, preview, stats and skills from the
 * context's upgrade, then starts PlayAnimation once the dialog is open. The animation reveals the
 * entity, moves the preview to the new level, then plays the stats and skills animations in turn.
 * The button first skips to the end of the animation and then closes the panel, returning to the
 * previous state and notifying EntityUpgradePanel when the collect came from it.
 */
using System.Collections;
using Brimedor.Preview;
using Brimedor.Style;
using Brimedor.Village;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.Village.UI
{
  /// <summary>
  /// Carries the collected upgrade and whether the collect began in the entity upgrade panel, which
  /// decides whether ClosePanel notifies that panel.
  /// </summary>
  public class CollectPanelContext
  {
    public CollectPanelContext(Upgrade upgrade, bool entityUpgrade)
    {
      Upgrade = upgrade;
      EntityUpgrade = entityUpgrade;
    }

    public Upgrade Upgrade { get; set; }
    public bool EntityUpgrade { get; set; }
  }

  public class CollectPanel : StateDialogSingleton<CollectPanel>
  {
    [SerializeField] private Camera uiCamera;
    [SerializeField] private Polyglot.LocalizedText upgradeTitle;
    [SerializeField] private UpgradePreview preview;
    [SerializeField] private StatsPanel stats;
    [SerializeField] private SkillsPanel skills;
    [SerializeField] private Animator animator;
    [SerializeField] private ButtonContent button;

    [SerializeField] private TrollsModel.Rules.UpgradeId debugUpgradeId = TrollsModel.Rules.UpgradeId.GemMine;
    [SerializeField] private int debugUpgradeLevel = 2;

    [SerializeField]
    [Tooltip("The delay after entity is revealed and stats/skills starts to pop up")]
    private float openStatsDelay = 1f;

    [Tooltip("The delay between each stats is opened")]
    [SerializeField] private float openStatsDelayBetween = 0.2f;
    [SerializeField]
    [Tooltip("The one-time delay before we start to reveal the green part of stats")]
    private float revealStatsDelay = 1f;
    [Tooltip("The delay between each stats is revealed")]
    [SerializeField] private float revealStatsDelayBetween = 0.1f;

    [Tooltip("The one-time delay before we start to open skills")]
    [SerializeField] private float openSkillsDelay = 1f;
    [SerializeField]
    [Tooltip("The delay between each skill is opened")]
    private float openSkillsDelayBetween = 0.2f;

    public static CollectPanelContext Context { get; set; }

    public override IEnumerator Start()
    {
      // Waits for rules and progress before turning the panel off, so it starts hidden.
      while (WaitForRulesAndProgress.Wait)
      {
        yield return null;
      }
      TurnOff();
    }

    private void UpdateLayout(CollectPanelContext context)
    {
      IsEntityUpgrade = context.EntityUpgrade;
      var upgrade = context.Upgrade;
      upgradeTitle.Key = upgrade.NameLocalizationKey;
      preview.UpgradeRule = upgrade.Rule;
      // The preview starts one level below the upgrade's level, such as 2 for an upgrade now at 3.
      // PlayAnimation later moves it to 3 as part of the collect.
      int level = upgrade.Level - 1;
      preview.Create(level, PlayerEntityService.PrefabLevel(Context.Upgrade.Rule, level), 0f);
      stats.UpdateLayout(upgrade.Rule, upgrade.Level, true, true);
      skills.UpdateLayout(upgrade.Rule, upgrade.Level, true);
      
      // Until the animation finishes, the button skips ahead instead of closing.
      button.SetListener(OnFinishAnimation);
    }

    private void OnFinishAnimation()
    {
      // Jumps the animator and both panels to their end state, and only then lets the button close
      // the panel.
      animator.SetTrigger("Finish");
      stats.Finish = true;
      skills.Finish = true;
      button.SetListener(ClosePanel);
    }

    protected override void Open()
    {
      // Ensure always in a known state ready for an animation
      stats.Hide();
      skills.Hide();

      // Context must already be set here, because UpdateLayout reads it.
      UpdateLayout(Context);
      Open(PlaySkillsAnimation);
    }

    protected override void Close()
    {
      base.Close();
      preview.Put();
      skills.Hide();
    }

    public void PlaySkillsAnimation()
    {
      StartCoroutine(PlayAnimation());
    }

    private IEnumerator PlayAnimation()
    {
      if (animator != null)
      {
        animator.SetTrigger("Reveal");
      }
      else
      {
        Log.ErrorNullRef("CollectPanel", "animator", this);
      }
      
      // The sounds and the preview's collect step wait for the reveal delay.
      yield return new WaitForSeconds(openStatsDelay);

      Music.Instance.PlayUpgradeCollect();
      Sound.Instance.PlayUpgradeCollect();
      if (preview != null)
      {
        var upgrade = Context.Upgrade;
        preview.UpdateData(upgrade.Level, PlayerEntityService.PrefabLevel(upgrade.Rule, upgrade.Level), 0f);
        preview.Collect();
      }
      else
      {
        Log.ErrorNullRef("CollectPanel", "preview", this);
      }
      if (stats != null)
      {
        // Stats and skills play one after the other because each coroutine is yielded. A missing
        // component is logged and skipped, so the button still gets its close listener.
        yield return StartCoroutine(stats.PlayOpenAnimation(openStatsDelayBetween, revealStatsDelay, revealStatsDelayBetween));
      }
      else
      {
        Log.ErrorNullRef("CollectPanel", "stats", this);
      }
      if (skills != null)
      {
        yield return StartCoroutine(skills.PlayOpenAnimation(openSkillsDelay, openSkillsDelayBetween));
      }
      else
      {
        Log.ErrorNullRef("CollectPanel", "skills", this);

      }
      if (button != null)
      {
        button.SetListener(ClosePanel);
      }
      else
      {
        Log.ErrorNullRef("CollectPanel", "button", this);
      }
    }
    
    public bool IsEntityUpgrade { set; get; }

    private void ClosePanel()
    {
      Music.Instance.PlayVillageMusic();
      // Returns to the previous state first, then notifies the entity upgrade panel if one exists.
      Brimedor.StateMachine.FSMService.GoBackInStack();
      if (IsEntityUpgrade && EntityUpgradePanel.HasInstance())
      {
        EntityUpgradePanel.Instance.UpgradeCollectFinished(Context.Upgrade);
      }
    }
  }
}
