/*
 * Campaign map button for one level. UpdateLayout places the button and picks its icons and stars
 * from Level. A level flagged Unlocked first gets the locked look, is marked done through
 * Levels.CompleteUnlock so the reveal plays once, and after a delay switches to its real state
 * with an effect and sound. A click on an available level disables the button and sends a
 * stage-select request to the server. On the response it fades out, generates the level from the
 * account's stage seed, and loads army selection, closing the select-stage tutorial step if that
 * step is current.
 */
using System.Collections;
using JetBrains.Annotations;
using Brimedor.Debug;
using UnityEngine;
using UnityEngine.Analytics;

namespace Brimedor.Campaign
{
    [ExecuteInEditMode, SelectionBase, SerializeField]
    public class LevelButton : BehaviourExt
    {
        [SerializeField]
        GameObject unavailable;

        [SerializeField]
        GameObject available;

        [SerializeField]
        GameObject completed;
        
        [SerializeField]
        GameObject unlocked;

        [SerializeField]
        IntLabel label;

        [SerializeField]
        ButtonContent button;

        [SerializeField]
        GameObject starContent;

        [SerializeField]
        GameObject star1, star2, star3;

        int index;

        GeneratedLevel generatedLevel;

        public ButtonContent Button
        {
            get { return button; }
            set { button = value; }
        }

        /// <summary>
        /// Must be set before UpdateLayout or a click, which read it directly; OnClick is the only
        /// method that checks it for null.
        /// </summary>
        public Levels.Level Level { get; set; }

        public void UpdateLayout(Vector3 position, int levelIndex)
        {
            Transform.position = position;
            // Zero-based; the label shows index + 1.
            index = levelIndex;

            UpdateLayout();
        }

        /// <summary>
        /// Stars switch on by threshold: stars = 2 shows star1 and star2 and hides star3.
        /// </summary>
        void ToggleIcons(bool isUnavilable, bool isAvailable, bool isCompleted, int stars)
        {
            unavailable.SetActive(isUnavilable);
            available.SetActive(isAvailable);
            completed.SetActive(isCompleted);
            starContent.SetActive(isAvailable || isCompleted);

            star1.SetActive(stars > 0);
            star2.SetActive(stars > 1);
            star3.SetActive(stars > 2);

            // Can't click if unavailable or golden (done)
            Button.Interactable = isAvailable || isCompleted;

            if (label)
            {
                label.Value = index + 1;
                // hide the index label if we are not showing the unlock effect
                if (!unavailable.activeSelf || available.activeSelf || completed.activeSelf)
                {
                    label.gameObject.SetActive(true);
                }
                else
                {
                    label.gameObject.SetActive(false);
                }
            }
        }

        public void UpdateLayout()
        {
            if (!GameProgress.HasInstance())
            {
                return;
            }

            Button.SetListener(OnClick);

            // An Unlocked level is revealed with an effect instead of being shown in its final
            // state at once.
            if (Level.Unlocked)
            {
                // Stays in the locked look with no stars until the delayed reveal runs.
                ToggleIcons(true, false, false, 0);

                // Mark as unlocked so we don't play the effect next time around
                Levels.CompleteUnlock(Level.LevelRule);

                // Wait one second before playing effects
                StartCoroutine(WaitAndUnlockEffect(1));
            }
            else
            {
                ToggleIcons(!Level.Available, Level.Available && !Level.Golden, Level.Golden, Level.Stars);
            }
        }

        IEnumerator WaitAndUnlockEffect(int delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);
            // Stars are passed as 0, so the reveal shows none until UpdateLayout runs again.
            ToggleIcons(!Level.Available, Level.Available && !Level.Golden, Level.Golden, 0);

            // The effect is placed at the button's world position with a null parent.
            PoolService.GetVisualEffect(unlocked, null, Transform.position);       

            Sound.Instance.PlayUnlockLevel();
        }

        // Don't remove, used for editor debugging
        [UsedImplicitly]
        public void OnClick()
        {
            if (Level == null)
            {
                Log.ErrorNullRef("GUI", "level", null);
                return;
            }

            if (Level.LevelRule == null)
            {
                Log.ErrorNullRef("GUI", "level.LevelRule", null);
                return;
            }

            // Unavailable levels return here, before the button is disabled or a sound plays.
            if (!Level.Available) return;

            // Disabled before the request goes out, so more clicks cannot send extra requests
            // while the server answers.
            Button.Interactable = false;
            Sound.Instance.PlaySelectLevel();

            var request = new SelectStageRequest
                          {
                              Name = Level.LevelRule.Name,
                              Reward = "Default",
                              PowerLevel = Level.LevelRule.PowerLevel,
                              Tutorial = Levels.IsTutorial(Level.LevelRule)
                          };
            // The callback ignores the response body and only continues to army selection.
            LoginServer.Execute("Stage/Select", request, response => StartCoroutine(OpenArmySelection()));
        }

        IEnumerator OpenArmySelection()
        {
            if (FadeToBlack.HasInstance())
            {
                // Waits for the fade to finish before generating the level and loading the scene.
                yield return FadeToBlack.Instance.HideGame();
            }

            // The seed is read after the select request has succeeded, so generation uses the
            // account's current stage seed.
            int seed = LoginServer.Instance.Account.CurrentStageSeed;
            generatedLevel = Templates.Instance.GenerateLevel(Level.LevelRule, seed);

            yield return SceneService.LoadArmySelection(this, generatedLevel, FinishSelectStageTutorial, null);
        }

        void FinishSelectStageTutorial()
        {
            // Ends the tutorial only when the current step is SelectStage in the Campaign
            // location.
            if (Tutorials.IsCurrentTutorialActionId(TrollsModel.LocationType.Campaign, TrollsModel.TutorialRules.ActionId.SelectStage))
            {
                Tutorials.FinishCurrentTutorial();
            }
        }

        public void ShowTutorial(Camera pointCamera, TrollsModel.TutorialRules.TutorialActionRule rule, string textKey)
        {
            Button.ShowTutorial(pointCamera, rule, textKey);
        }
    }
}
