/*
 * Debug panel that lists collected analytics strings. Static lists, shared by every caller, gather
 * the entries and the distinct event or parameter names counted as estimated cost. Each time the
 * panel is enabled it rebuilds itself: it shows the cost count, clears its items, adds two
 * settings toggles and a separator, then adds one label per entry numbered from 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brimedor.Debug
{
    public class DebugAnalyticsPanel : AbstractDebugComponentPanel<DebugAnalyticsPanel>
    {
        public static List<string> DebugAnalytics = new List<string>();
        public static List<string> EstimatedAnalyticsCost = new List<string>(20);

        [SerializeField]
        IntLabel anayticsCost;

        protected override void CreateComponents()
        {
            UpdateLayout();
            // Clearing the flag makes the next OnEnable rebuild the list, so entries added while
            // hidden appear.
            Initialized = false;
        }

        void UpdateLayout()
        {
            anayticsCost.Value = EstimatedAnalyticsCost.Count;

            DestroyItems();

            AddSettingsToggle("Show Winrate", "Winrates");
            AddSettingsToggle("Show StarCounts", "StarCounts");

            AddSeparator();

            for (int i = 0; i < DebugAnalytics.Count; i++)
            {
                string value = DebugAnalytics[i];
                AddLabel(string.Format("{0}", i), value);
            }
        }

        public static void Add(string s)
        {
            DebugAnalytics.Add(s);
        }

        /// <summary>
        /// Duplicates are skipped, so the count shown is the number of distinct names.
        /// </summary>
        public static void AddEstimatedCost(string eventName)
        {
            if (!EstimatedAnalyticsCost.Contains(eventName))
            {
                EstimatedAnalyticsCost.Add(eventName);
            }
        }

        public static void AddEstimatedCost(string parameterName, object value)
        {
            // A string value is counted by the value itself, anything else by the parameter name:
            // ("level", "Forest") counts "Forest", ("level", 3) counts "level".
            string s = value as string;
            if (s != null)
            {
                AddEstimatedCost(s);
            }
            else
            {
                AddEstimatedCost(parameterName);
            }
        }
    }
}
