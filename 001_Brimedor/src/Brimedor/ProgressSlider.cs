/*
 * Wraps a UI slider and its text label inside a ContentPanel and offers fill helpers for raw
 * progress, achievements, upgrades and campaign stars. The upgrade and campaign helpers also show
 * or hide the panel. The checkedForCompletion flag makes the upgrade path ask Upgrades to check
 * completion once. That happens after an upgrade seen as started is no longer started, is
 * completed, and the panel was visible before the call.
 */
using System;
using Brimedor.Village;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor
{
    [Serializable]
    public class ProgressSlider : ContentPanel
    {
        [SerializeField] private Slider slider;
        [SerializeField] public Text text;
        private bool checkedForCompletion = true;

        public float Value
        {
            get { return slider != null ? slider.value : 0f; }
        }

        public void SetParent(Transform parent)
        {
            var t = Content.transform;
            t.SetParent(parent, false);
            t.localPosition = Vector3.zero;
        }

        public void Update(float progress, string text)
        {
            slider.value = progress;
            this.text.text = text;
        }

        public void Update(float progress)
        {
            // Uses a whole-percent format, so 0.456 is shown as "46%".
            Update(progress, string.Format("{0:0%}", progress));
        }

        public void UpdateAchievement(Achievements.Achievement achievement)
        {
            Update(achievement.Progress);
        }

        public void UpdateUpgrade(Upgrade upgrade)
        {
            // Visibility is read before SetActive because the completion branch below depends on
            // the panel having been shown.
            var wasActive = IsActive;
            SetActive(upgrade != null && upgrade.Started);

            if (upgrade == null) { return; }

            var progress = Singleton<Upgrades>.Instance.GetUpgradeProgress(upgrade);
            if (upgrade.Started)
            {
                checkedForCompletion = false;
                Update(progress, Singleton<Upgrades>.Instance.FormatedProgressString(upgrade));
            }
            else if (upgrade.Completed && !checkedForCompletion && wasActive)
            {
                checkedForCompletion = true;
                Singleton<Upgrades>.Instance.CheckForCompletion(upgrade);
            }
        }

        public void UpdateCampaign(CampaignRule campaign)
        {
            SetActive(campaign != null);
            if (campaign == null) { return; }
            var total = Levels.Stars(campaign);
            // The panel is hidden when no stars are earned. Otherwise 3 of 30 stars fills the
            // slider to 0.1 and shows "3 / 30".
            SetActive(total > 0);
            if (total > 0)
            {
                var max = Levels.TotalStars(campaign);
                Update((float)total / max, string.Format("{0} / {1}", total, max));
            }
        }
    }
}
