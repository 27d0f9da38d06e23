/*
 * Drives the bar holding the duration label and the currency button. UpdateLayout writes the next
 * level's upgrade time, prices the button and sets its click handler, while Interactable and the
 * tutorial arrow pass straight through to the button.
 */
using System;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor.Village.UI {
    [Serializable]
    public class UpgradeBarContent : ContentPanel {
        [SerializeField] private Text duration;
        [SerializeField] private CurrencyButtonContent button;

        public bool Interactable
        {
            get { return button.Interactable; }
            set { button.Interactable = value; }
        }

        public void UpdateLayout(Upgrade data, UpgradeLevelRule levelRule, UnityAction onUpgrade) {
            // A null level rule, as when no next level is found, formats as zero time.
            duration.text = Upgrades.FormatedProgressString(levelRule != null ? levelRule.UpgradeTime : 0);
            button.UpdateButton(data);
            button.SetListener(onUpgrade);
        }

        public void ShowArrowAtButton(Camera pointCamera, TutorialActionRule action, string textKey) {
            button.ShowTutorial(pointCamera, action, textKey);
        }
    }
}
