/*
 * Tabbed debug dialog driven by the state machine. Start waits for rules and game progress before
 * it registers every tab object with the tab controller, and opening the dialog selects the
 * remembered tab again. Static helpers read and write DebugSettings properties by name through
 * cached reflection, so other debug code can reach settings without a direct reference. Toggle and
 * ToggleOff open or close the dialog by moving the state machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using JetBrains.Annotations;
using Brimedor.StateMachine;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.Debug
{
    /// <summary>
    /// Tabbed debug dialog
    /// Reads and writes DebugSettings properties through reflection
    /// </summary>
    [UsedImplicitly]
    public class DebugPopup : StateDialogSingleton<DebugPopup>
    {
        /// <summary>
        /// Values double as indexes into tabs and the tab controller; NoChange (-1) is a sentinel
        /// that means keep the current tab.
        /// </summary>
        public enum TabIndex
        {
            NoChange = -1,
            Village = 0,
            Game = 1,
            Cheats = 2,
            Campaign = 3,
            Offers = 4,
            Log = 5,
            Console = 6,
            Tutorial = 7,
            Server = 8,
            Analytics = 9,
        }

        [SerializeField]
        private StateDesc offState;

        [SerializeField]
        private RectTransform background;

        [SerializeField]
        private List<GameObject> tabs;

        [SerializeField]
        private TabController tabController;

        /// <summary>
        /// Static, so the cache is shared by all instances and by the static accessors: property
        /// lookups keyed by setting name.
        /// </summary>
        private static Dictionary<string, PropertyInfo> settings = new Dictionary<string, PropertyInfo>();
        private static Type settingsType;

        [NonSerialized]
        private TabIndex selectedTab;

        public TabIndex SelectedTab
        {
            get { return selectedTab; }
            // NoChange is ignored, so callers can pass it without losing the stored tab.
            set
            {
                if (value != TabIndex.NoChange)
                {
                    selectedTab = value;
                }
            }
        }
        
        [UsedImplicitly]
        public override IEnumerator Start()
        {
            yield return StartCoroutine(base.Start());
            while (!Rules.IsLoaded)
                yield return null;
            // Tabs are added only after Rules reports loaded and, inside AddTabs, after
            // GameProgress does too.
            yield return StartCoroutine(AddTabs());
        }

        protected override void Initialize()
        {
            base.Initialize();
            
            // Also set lazily in InitializeValue, because the static accessors can run before any
            // dialog is initialized.
            if (settingsType == null)
                settingsType = typeof(DebugSettings);
        }

        protected override void Open()
        {
            // The remembered tab is selected in the open callback, after the dialog has opened.
            Open(() => Select(SelectedTab));
        }
        private IEnumerator AddTabs()
        {
            while (!GameProgress.IsLoaded)
                yield return null;
            for (int i = 0; i < tabs.Count; i++)
            {
                var tab = tabs[i];
                // Labels carry a function-key hint taken from the list position: the first object
                // is shown as "(F1) " followed by its GameObject name.
                tabController.AddTab("(F" + (i + 1) + ") " + tab.name, tab);
            }
        }

        private void OnTabClicked(TabIndex index, bool arg0, GameObject tab)
        {
            UnityEngine.Debug.Log("OnTabClicked: " + index + " tab: " + tab + " : " + arg0, tab);
            // The clicked tab's object is shown or hidden to match its toggle state; only
            // activation updates SelectedTab.
            tab.SetActive(arg0);
            if (arg0)
                SelectedTab = index;
        }

        public void SelectTab(TabIndex tab)
        {
            if (tab != TabIndex.NoChange)
            {
                SelectedTab = tab;
                Select(tab);
            }
        }

        private void Select(TabIndex tabOverride)
        {
            if (tabOverride != TabIndex.NoChange)
            {
                tabController.SelectTab((int)tabOverride);
            }
        }

        /// <summary>
        /// A null from the cache triggers GetProperty, and the result is stored even when it is
        /// null, so an unknown name is looked up again on every call.
        /// </summary>
        public static PropertyInfo InitializeValue(string settingName)
        {
            PropertyInfo info = settings.TryGetValue(settingName);
            if (info == null)
            {
                if (settingsType == null)
                    settingsType = typeof(DebugSettings);
                info = settingsType.GetProperty(settingName);
                settings[settingName] = info;
            }
            return info;
        }

        public static T GetValue<T>(string settingName)
        {
            var info = InitializeValue(settingName);
            try
            {
                // Any failure, such as an unknown name that leaves info null or a property whose
                // type does not cast to T, is logged and returns default(T).
                return (T)info.GetValue(Singleton<DebugSettings>.Instance, null);
            }
            catch (Exception)
            {
                Log.Error(LogTag.Debug, ErrorCode.KeyNotFound, "Could not find " + settingName);
            }
            return default(T);
        }

        public static void SetValue<T>(string settingName, T value)
        {
            var info = InitializeValue(settingName);
            // There is no catch here: an unknown name or a mismatched type throws to the caller.
            info.SetValue(Singleton<DebugSettings>.Instance, value, null);
        }
        
        public void Toggle(TabIndex tabIndex)
        {
            SelectedTab = tabIndex;
            // When the dialog is open this goes to the off state; otherwise it enters the scene
            // state. SelectedTab is set first so that Open picks it up.
            if (IsOpen)
                FSMService.Go(Scene.State.FSM, offState);
            else
                FSMService.Go(Scene.State);
        }

        public void ToggleOff()
        {
            FSMService.Go(Scene.State.FSM, offState);
        }
    }
}
