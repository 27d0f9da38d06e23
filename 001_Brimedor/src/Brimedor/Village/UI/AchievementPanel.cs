/*
 * Dialog that lists the current achievements as pooled entries sorted by status. Open subscribes
 * to rule changes and collection events, uses the scene state's render texture as the dialog
 * background, and builds the list. Close removes both subscriptions. Collecting an entry records
 * it with Achievements and plays a harvest effect from the entry's reward button. A collection
 * event refreshes the layout of every entry. Tutorial actions place a pointer at the back button,
 * close button or an achievement's collect button, and ReadyToUse turns true once that is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brimedor.StateMachine;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.UI;
using FSMState = Brimedor.StateMachine.FSMState;

namespace Brimedor.Village.UI
{
    public class AchievementPanel : StateDialogSingleton<AchievementPanel>
    {
        [SerializeField]
        private float scrollTime = 0.5f;

        [SerializeField]
        private Transform behindContent;

        [SerializeField]
        private Transform entryContent;

        [SerializeField]
        private GameObject entryPrefab;

        [SerializeField]
        private LocalizedText screenTitle;

        [SerializeField]
        private ScrollRect scroll;

        [SerializeField]
        private RectTransform contentPanel;

        [SerializeField]
        private AnimationCurve scrollTween;

        /// <summary>
        /// Entries currently shown. They go back to the pool on each rebuild and are searched by
        /// achievement name for tutorials.
        /// </summary>
        private readonly List<AchievementEntry> entries = new List<AchievementEntry>();

        /// <summary>
        /// Cleared when a scroll starts; while true, the scroll loop stops on its next frame.
        /// </summary>
        private bool stopScrolling;

        /// <summary>
        /// Reset on Open. It is set once a tutorial pointer is placed, and for the collect action
        /// only after the scroll ends or when no entry matches.
        /// </summary>
        public bool ReadyToUse
        {
            get;
            set;
        }

        protected override void Initialize()
        {
            base.Initialize();

            screenTitle.Key = "ACHIEVEMENT_TITLE";
        }
        
        protected override void Open()
        {
            ReadyToUse = false;
            Rules.AddRulesChangedListener(UpdateList, false);
            // Removing before adding keeps a second Open without Close from subscribing twice.
            Achievements.Collected -= OnAchievementCollected;
            Achievements.Collected += OnAchievementCollected;

            base.Open();
            
            // The context is used only if it is a RenderTexture; any other value makes the
            // background texture null.
            var texture = FSMStack.GetContext(Scene.State) as RenderTexture;
            DialogPanel.Background.texture = texture;
            
            UpdateList();
        }

        public override void DoAction(TutorialRule tutorial, TutorialActionRule action)
        {
            switch (action.Id)
            {
                case ActionId.Back:
                    ShowTutorialAtBackButton(action, tutorial.TextLocalizationKey);
                    ReadyToUse = true;
                    break;
                case ActionId.Close:
                    ShowTutorialAtCloseButton(action, tutorial.TextLocalizationKey);
                    ReadyToUse = true;
                    break;
                case ActionId.CollectAchievement:
                    StartCoroutine(ShowTutorialAtCollectButton(action, tutorial.TextLocalizationKey)); 
                    break;
                default:
                    Log.Error("Tutorial.Achievement", ErrorCode.InvalidValue, tutorial.ToString(), this);
                    break;
            }
        }

        private IEnumerator ShowTutorialAtCollectButton(TutorialActionRule action, string textKey)
        {
            // The tutorial's entity is matched against achievement names; with no match nothing is
            // shown or scrolled.
            var entry = entries.FindFirstOrDefault(achievement => achievement.Achievement.Name == action.Entity);
            if (entry != null)
            {
                yield return entry.ShowTutorialAtCollectButton(action, textKey);
                yield return StartCoroutine(ScrollTo(entry));
            }
            ReadyToUse = true;
        }

        private IEnumerator ScrollTo(AchievementEntry selected, Action scrollDone = null)
        {
            if(selected == null)
            {
                Log.WarnNullRef("AchievementPanel", "Could not find achievement", this);
                if (scrollDone != null)
                {
                    scrollDone();
                }
                yield break;
            }

            // Reading positions a frame later lets layout changes made this frame apply first.
            yield return null;
            
            var targetY = selected.RectTransform.localPosition.y;
            var viewportHeight = scroll.viewport.rect.height;
            var contentHeight = contentPanel.rect.height;

            const float top = 0f;
            // Example: with content 1000 high, viewport 400 and the entry at y -600, y becomes
            // -600 + 200 = -400. Negated and clamped to [0, 600], that gives 400, so the content
            // moves up 400 and centres the entry.
            var bottom = contentHeight - viewportHeight;
            var y = targetY + (viewportHeight * 0.5f);
            y = Mathf.Clamp(-y, top, bottom);

            var anchoredPosition = new Vector2(contentPanel.anchoredPosition.x, y);

            stopScrolling = false;

            var time = 0f;
            var from = contentPanel.anchoredPosition;
            // The loop ends after scrollTime seconds, once within one unit of the target, or when
            // stopScrolling is set; scrollDone runs after any of these.
            while (time <= scrollTime)
            {
                //Exit early if we are close
                if (Math.Abs(contentPanel.anchoredPosition.y - anchoredPosition.y) < 1f) { break; } 
                if (stopScrolling) { break; }

                contentPanel.anchoredPosition = Vector2.Lerp(from, anchoredPosition, scrollTween.Evaluate(time / scrollTime));
                yield return null;
                time += Time.deltaTime;
            }

            if (scrollDone != null)
            {
                scrollDone();
            }
        }

        private void OnAchievementCollected(AchievementLevelRule achievementLevelRule)
        {
            UpdateEntries();

            // Completes the collect step only if it is the current tutorial action at this panel's
            // location.
            if (Tutorials.IsCurrentTutorialActionId(Location, ActionId.CollectAchievement))
            {
                FinishCurrentTutorial();
            }
        }

        private void UpdateEntries()
        {
            for (var index = 0; index < entries.Count; index++)
            {
                var entry = entries[index];
                entry.UpdateLayout();
            }
        }

        private void UpdateList()
        {
            // With no Achievements instance the existing entries are kept unchanged.
            if (!Singleton<Achievements>.HasInstance()) { return; }

            Achievements.UpdateProgress();
            for (var index = 0; index < entries.Count; index++)
            {
                var entry = entries[index];
                PoolService.Put(entryPrefab, entry.GameObject);
            }
            entries.Clear();

            var achievements = Achievements.CurrentAchievements;
            // List.Sort reorders the list returned by CurrentAchievements itself.
            achievements.Sort(Achievements.SortAchievementStatus);

            for (var index = 0; index < achievements.Count; index++)
            {
                var status = achievements[index];
                var entryObject = PoolService.Get(entryPrefab, entryContent);
                entryObject.SetActive(true);
                entryObject.transform.SetParent(entryContent, false);
                var entry = entryObject.GetComponent<AchievementEntry>();
                entry.Achievement = status;
                entry.UpdateLayout();
                // Both entry and status are declared inside the loop, so each lambda captures its
                // own pair.
                entry.SetCollectListener(() => OnClick(entry.RewardTransform, status)); 
                entries.Add(entry);
            }

            // After a rebuild the content goes back to its zero position and any scroll motion is
            // stopped.
            scroll.content.localPosition = Vector3.zero;
            scroll.StopMovement();
        }

        protected override void Close()
        {
            Rules.DeregisterRulesChangedListener(UpdateList);
            Achievements.Collected -= OnAchievementCollected;

            base.Close();
        }

        private void OnClick(Transform buttonTransform, Achievements.Achievement achievement)
        {
            // The achievement is collected before its reward value is read for the harvest effect.
            Singleton<Achievements>.Instance.Collect(achievement);
            var value = Achievements.AchievementCurrency(achievement);
            Harvest(buttonTransform, value);
        }

        private void Harvest(Transform buttonTransform, CurrencyValue value)
        {
            if (Tutorials.IsCurrentTutorialActionId(LocationType.Achievements, ActionId.CollectAchievement)) {
                Tutorials.FinishCurrentTutorial();
            }

            Singleton<HarvestingEffectManager>.Instance.Harvest(behindContent, buttonTransform, value);
        }
    }
}
