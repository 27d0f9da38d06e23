/*
 * Shows one achievement as a row with its localized name and description, a progress slider, its
 * reward and a collect button. The star count lives in an Animator integer. UpdateLayout reads
 * everything from the assigned Achievement, so that must be set first. Collect plays the collect
 * trigger, waits half a second and then redraws the row with the star count raised by one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.Village
{
    public class AchievementEntry : BehaviourExt
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private Polyglot.LocalizedText title;

        [SerializeField]
        private Polyglot.LocalizedText description;

        [SerializeField]
        private ProgressSlider progress;

        [SerializeField]
        private ButtonContent collectButton;

        [SerializeField]
        private ResourceContent rewards;

        public Achievements.Achievement Achievement { get; set; }

        public Transform RewardTransform
        {
            get
            {
                return this.rewards.ActiveResource;
            }
        }

        public bool CollectInteractable
        {
            get
            {
                return this.collectButton.Interactable;
            }
            set
            {
                this.collectButton.Interactable = value;
            }
        }

        public void SetCollectListener(UnityAction action)
        {
            this.collectButton.SetListener(action);
        }

        public void UpdateLayout()
        {
            if (this.Achievement == null)
            {
                Log.WarnNullRef("Achievement", "AchievementStatus", this);
                return;
            }
            this.UpdateLayout(this.Achievement.CollectedLevel);
        }

        private void UpdateLayout(int collectedLevel)
        {
            this.title.Key = this.Achievement.NameLocalizationKey;

            // The minimum level is passed as a second format argument only when it is above 1.
            // Example: Count 10 with MinLevel 3 passes both values, while MinLevel 1 passes only
            // the count.
            if (this.Achievement.MinLevel > 1)
            {
                this.description.UpdateLayout(this.Achievement.DescLocalizationKey, this.Achievement.Count, this.Achievement.MinLevel);
            }
            else
            {
                this.description.UpdateLayout(this.Achievement.DescLocalizationKey, this.Achievement.Count);
            }

            // The button can be pressed only once the achievement is finished.
            this.collectButton.Interactable = this.Achievement.Finished;
            this.rewards.Update(this.Achievement, true);

            this.progress.UpdateAchievement(this.Achievement);

            this.animator.SetInteger("Stars", collectedLevel);
        }

        public void Collect()
        {
            // The trigger fires before the null check, so the animation plays even when no
            // achievement is set.
            this.animator.SetTrigger("Collect");

            if (this.Achievement == null)
            {
                Log.WarnNullRef("Achievement", "AchievementStatus", this);
                return;
            }

            this.StartCoroutine(this.LevelUp());
        }

        /// <summary>
        /// Raises the shown stars by one from the level read when the coroutine starts. Example:
        /// CollectedLevel 2 sets LevelUpStar to 3, waits 0.5 s, then redraws with Stars 3.
        /// </summary>
        private IEnumerator LevelUp()
        {
            int updatedLevel = this.Achievement.CollectedLevel + 1;
            this.animator.SetInteger("LevelUpStar", updatedLevel);
            yield return new WaitForSeconds(0.5f);

            this.UpdateLayout(updatedLevel);
        }

        public Coroutine ShowTutorialAtCollectButton(TrollsModel.TutorialRules.TutorialActionRule action, string arrowTextLocalizationKey)
        {
            return this.collectButton.ShowTutorial(null, action, arrowTextLocalizationKey);
        }
    }
}
