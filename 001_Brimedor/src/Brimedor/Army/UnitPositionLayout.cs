/*
 * Places pooled slot prefabs at a list of marker transforms and fills them with units. The generic
 * CreateUnitSlots puts one slot on each of the first markers, taking position and sort order from
 * the marker. The spawn-based overload picks enemy unit rules from a level's spawns and assigns
 * them to left-facing slots it creates. DestroySlots returns slots to the pool and empties the
 * list.
 */
#region using

using System.Collections.Generic;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

#endregion

namespace Brimedor.Army
{
    /// <summary>
    ///     This scripts resides on empty gameobject containing unit position marks in the ArmySelection scene.
    /// </summary>
    public class UnitPositionLayout : BehaviourExt
    {
        #region variables

        [SerializeField] private GameObject prefab;
        [SerializeField] private Transform content;
        [SerializeField] private float scale;
        [SerializeField] private List<Transform> unitPositions;

        #endregion

        #region properties

        public List<Transform> UnitPositions
        {
            get { return unitPositions; }
            set { unitPositions = value; }
        }

        #endregion

        #region public methods

        public void CreateUnitSlots(List<SpawnTime> spawns, List<SelectionUnitSlot> vikingSlots)
        {
            var rules = new List<UnitRule>();
            int max = UnitPositions.Count;
            // Collects enemy rules in spawn order, skipping spawns without one and skipping
            // repeats, until every marker is filled or the spawns run out.
            for (var index = 0; index < spawns.Count; index++)
            {
                SpawnTime spawn = spawns[index];
                if (spawn.EnemyRule == null)
                {
                    continue;
                }

                UnitRule rule = spawn.EnemyRule;
                if (!rules.Contains(rule))
                {
                    rules.Add(rule);
                }

                if (rules.Count == max)
                {
                    break;
                }

                // When the spawns after this one fit into the free markers, all of them are
                // appended as they are, repeats included. With 5 markers and spawns [X, X, Y, Z],
                // the first pass holds [X] with 3 spawns left and 4 markers free, so the rest are
                // added, giving [X, X, Y, Z].
                int inverseSpawnIndex = spawns.Count - 1 - index;
                int remaingUnitPositionsCount = max - rules.Count;
                if (inverseSpawnIndex <= remaingUnitPositionsCount)
                {
                    for (int restOfSpawnIndex = index + 1; restOfSpawnIndex < spawns.Count; restOfSpawnIndex++)
                    {
                        spawn = spawns[restOfSpawnIndex];
                        rule = spawn.EnemyRule;
                        rules.Add(rule);
                    }

                    break;
                }
            }

            int unitCount = Mathf.Min(max, rules.Count);
            CreateUnitSlots(Facing.Left, unitCount, vikingSlots);

            // Expects vikingSlots to start empty so each slot index matches rules. ClickEvent is
            // cleared before the rule is set, so enemy slots cannot be clicked and show no empty
            // marker.
            for (var index = 0; index < vikingSlots.Count; index++)
            {
                SelectionUnitSlot vikingSlot = vikingSlots[index];
                vikingSlot.ClickEvent = null;
                vikingSlot.UnitRule = rules[index];
            }
        }

        /// <summary>
        /// max must not exceed the marker count, because markers are read by index.
        /// </summary>
        public void CreateUnitSlots(Facing facing, int max, List<SelectionUnitSlot> slots)
        {
            for (var index = 0; index < max; index++)
            {
                GameObject go = PoolService.Get(prefab, content);
                SelectionUnitSlot slot = go.GetComponent<SelectionUnitSlot>();
                slot.Scale = scale;
                slot.Index = index;
                slot.Facing = facing;
                // The sort order is the marker's local z rounded down, so z 2.7 gives 2. Slot
                // settings are filled before any rule is assigned, because showing a unit reads
                // them.
                slot.SortOrder = Mathf.FloorToInt(UnitPositions[index].localPosition.z);
                slot.gameObject.SetLayerRecursively(5);
                go.transform.localPosition = UnitPositions[index].localPosition;
                slots.Add(slot);
            }
        }

        public void DestroySlots(List<GameObject> slots)
        {
            PoolService.PutAndClear(prefab, slots);
        }

        public void DestroySlots(List<SelectionUnitSlot> slots)
        {
            PoolService.PutAndClear(prefab, slots);
        }

        #endregion
    }
}
