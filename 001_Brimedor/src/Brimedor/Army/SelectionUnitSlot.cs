/*
 * Displays one pooled unit model in an army-selection slot. Setting Rule resolves a UnitRule
 * through UnitService. Setting UnitRule returns the current model to the pool and spawns one for
 * the new rule, scaled, mirrored and sorted from this slot's settings. Clicks go to ClickEvent,
 * and a slot with a handler shows the empty marker when it holds no unit.
 */
#region using

using System;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

#endregion

namespace Brimedor.Army
{
    /// <summary>
    ///     This scripts resides on the gameobject unit slot in the ArmySelection scene
    /// </summary>
    public class SelectionUnitSlot : BehaviourExt, IUpgradeRuleContainer
    {
        #region variables

        public Action<SelectionUnitSlot> ClickEvent;

        [SerializeField] private Transform content;
        [SerializeField, SortingLayer] private int sortingLayerId;
        [SerializeField] private GameObject empty;
        private UnitSettings unit;

        [NonSerialized] private UpgradeRule rule;
        [NonSerialized] private UnitRule unitRule;
        [NonSerialized] private float scale = 1f;

        #endregion

        #region properties

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public int SortOrder { get; set; }

        public int Index { get; set; }

        public UpgradeRule Rule
        {
            get { return rule; }
            set
            {
                rule = value;
                UnitRule = value != null ? UnitService.GetRule(value) : null;
            }
        }

        public UnitRule UnitRule
        {
            get { return unitRule; }
            set
            {
                // The old model is put back while unitRule still names its rule, because PutUnit
                // uses that rule as the pool key.
                PutUnit();
                unitRule = value;
                UpdateUnit();
            }
        }

        public Facing Facing { get; set; }

        #endregion

        #region private methods

        private void UpdateUnit()
        {
            PutUnit();

            if (UnitRule != null)
            {
                unit = PoolService.Get(UnitRule, content);
                unit.UpdateSortOrder(sortingLayerId, SortOrder);
                // Each slot starts idling at a random offset between 0 and 4. Scale, Facing and
                // SortOrder must already be set, since they are read here.
                float offset = Random.Range(0f, 4f);
                unit.PlayIdleAnimation(offset);
                content.localScale = new Vector3(Facing == Facing.Left ? -Scale : Scale, Scale, 1);
            }

            // Enemy slots, which have no ClickEvent, never show the empty marker.
            empty.SetActive(ClickEvent != null && unit == null);
        }

        #endregion

        #region public methods

        public void PutUnit()
        {
            if (unit != null)
            {
                PoolService.Put(UnitRule, unit);
                unit = null;
            }
        }

        public void OnClick(BaseEventData eventData)
        {
            if (ClickEvent != null)
            {
                ClickEvent(this);
            }
            // The event is marked as used even when no handler is set.
            eventData.Use();
        }

        #endregion
    }
}
