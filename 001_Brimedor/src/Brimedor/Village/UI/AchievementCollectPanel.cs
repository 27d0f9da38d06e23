/*
 * Runs a dialog that shows the achievement passed as the FSM context and lets the player collect
 * its reward. Open binds the entry and buttons, and the close button stays disabled while the
 * achievement is still collectable. A collect click disables the collect button and asks
 * Achievements to collect, with the entry's Collect as callback. It then plays the currency
 * harvest effect and enables closing. Closing goes back in the FSM stack, except in the editor
 * scene, where the content is hidden for a second and shown again.
 */
using System.Collections;
using Brimedor.StateMachine;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.Village.UI
{
    public class AchievementCollectPanel : StateDialogSingleton<AchievementCollectPanel>
    {
        [SerializeField] private ButtonContent close;
        [SerializeField]
        private AchievementEntry achievementEntry;
        [SerializeField]
        private Transform behindContent;

        [SerializeField]
        private int debugLevel;
        [SerializeField]
        private string debugName = "GatherGold";
        [SerializeField]
        private int debugCurrentLevel = 1;
        [SerializeField]
        private float debugProgress = 1;

        public override IEnumerator Start()
        {
            yield return this.StartCoroutine(base.Start());
        }

        protected override void Open()
        {
            base.Open();

            object context = FSMStack.GetContext(Scene.State);

            Achievements.Achievement achievementContext = context as Achievements.Achievement;
            // achievementContext is null when the context is missing or of another type.
            if (achievementContext == null)
            {
                Log.ErrorNullRef("AchievementCollectPanel", "AchievementContext", this);
                return;
            }

            this.achievementEntry.Achievement = achievementContext;
            this.achievementEntry.UpdateLayout();
            // The lambda captures this achievement, so the click acts on the one bound at open
            // time.
            this.achievementEntry.SetCollectListener(() => OnClick(this.achievementEntry, achievementContext));
            this.close.SetListener(ClosePanel);

            // A collectable achievement leaves close disabled until the player collects it.
            this.close.Interactable = achievementContext == null || achievementContext.Collectable == false;
        }

        private void ClosePanel()
        {
            if (SceneService.IsActiveEditorScene(Scene.Scene))
            {
                this.StartCoroutine(this.DebugOffAndOnAgain());
                return;
            }

            FSMService.GoBackInStack();
        }

        /// <summary>
        /// Hides and re-shows the content after one second instead of leaving the state.
        /// </summary>
        private IEnumerator DebugOffAndOnAgain()
        {
            this.Content.SetActive(false);
            yield return new WaitForSeconds(1.0f);
            this.Content.SetActive(true);
        }

        private void OnAchievementCollected(AchievementLevelRule achievementLevelRule)
        {
            if (Tutorials.IsCurrentTutorialActionId(this.Location, ActionId.CollectAchievement))
            {
                this.FinishCurrentTutorial();
            }
        }

		protected override void Close() {
            Achievements.Collected -= this.OnAchievementCollected;
            base.Close();
		}

		private void OnClick(AchievementEntry entry, Achievements.Achievement achievement)
		{
            // Turned off before collecting, so the button cannot be pressed again during the
            // harvest.
            entry.CollectInteractable = false;

            Achievements.Instance.Collect(achievement, entry.Collect);

            //resource
            CurrencyValue currency = Achievements.AchievementCurrency(achievement);

            this.StartCoroutine(this.Harvest(entry ,currency));
            
            this.close.Interactable = true;
		}

		private IEnumerator Harvest(AchievementEntry entry, CurrencyValue value)
		{
            if (Tutorials.IsCurrentTutorialActionId(LocationType.AchievementCollect, ActionId.CollectAchievement))
            {
                Tutorials.FinishCurrentTutorial();
            }

            // When no effect manager exists yet, SceneService.LoadCurrency is awaited first, so
            // Instance is available for the harvest call.
            if (HarvestingEffectManager.HasInstance() == false)
			{
				yield return SceneService.LoadCurrency(this, null, null);
			}

            HarvestingEffectManager.Instance.Harvest(this.behindContent, entry.RewardTransform, value);
		}
    }
}
