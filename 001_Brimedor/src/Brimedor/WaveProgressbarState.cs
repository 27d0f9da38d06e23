/*
 * Shows wave progress on a slider and marks level milestones along it. Each update copies the
 * stage's WaveProgressPercent into the slider. Each layout refresh returns the previous markers to
 * the pool, then places one pooled marker for each milestone that lands inside the bar.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Brimedor
{
    [Serializable]
    public class WaveProgressbarState : ProgressbarState
    {
        [SerializeField] private GameObject background;

        [SerializeField] private Slider slider;

        [SerializeField] private RectTransform mileStoneParent;

        [SerializeField] private GameObject milestonePrefab;

        /// <summary>
        /// The markers currently placed, kept so that the next layout can hand them back to the
        /// pool before rebuilding.
        /// </summary>
        private List<GameObject> mileStones = new List<GameObject>(10);

        public override void PausableUpdate()
        {
            if (slider != null)
            {
                slider.value = PausableSingleton<Stage>.Instance.WaveProgressPercent;
            }
        }

        protected override void UpdateLayout()
        {
            PoolService.PutAndClear(milestonePrefab, mileStones);

            var duration = PausableSingleton<Stage>.Instance.GeneratedLevel.TotalDuration;
            var milestones = PausableSingleton<Stage>.Instance.GeneratedLevel.Milestones;
            for (int i = 0; i < milestones.Count; i++)
            {
                float value = milestones[i];
                // Position as a fraction of bar width counted back from the right end, e.g. a
                // milestone at 30 with a duration of 120 gives 0.75; a milestone at 0 gives 1 and
                // is skipped below.
                float anchor = 1 - value / duration;

                if (anchor < 1)
                {
                    var progressBar = PoolService.Get(milestonePrefab, mileStoneParent, Vector3.zero, Quaternion.identity, Vector3.one);
                    var rect = progressBar.transform as RectTransform;
                    // Equal min and max x together with a zero anchored position pin the marker at
                    // that fraction, stretched over the full height.
                    rect.anchorMin = new Vector2(anchor, 0);
                    rect.anchorMax = new Vector2(anchor, 1);
                    rect.anchoredPosition = Vector3.zero;
                    mileStones.Add(progressBar);
                }
            }
        }
    }
}
