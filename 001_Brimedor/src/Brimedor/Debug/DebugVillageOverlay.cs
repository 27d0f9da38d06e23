/*
 * Debug-only service that attaches pooled text overlays to village buildings. AddVillageEntity
 * decides which overlays a building gets, up to three: a resource count for currency mines, a
 * storage count for currency storages, and an upgrade-type count for any typed building. Each kind
 * has its own list and prefab, and RemoveVillageEntity returns the matching objects to the pool
 * under the same prefab they were taken from. Call sites of the public methods are dropped when
 * DEBUG is not defined.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using TrollsModel.Rules;
using Brimedor.Village;
using UnityEngine;

namespace Brimedor.Debug
{
    [UsedImplicitly]
    public class DebugVillageOverlay : ServiceSingleton<DebugVillageOverlay>
    {
        [SerializeField]
        private Transform parent;

        [SerializeField]
        private GameObject resourceCountPrefab;

        [SerializeField]
        private GameObject storageCountPrefab;

        [SerializeField]
        private GameObject upgradeTypeCountPrefab;

        /// <summary>
        /// These lists hold the live overlays of each kind so that removal can find them by
        /// building.
        /// </summary>
        private List<DebugResourceCount> resourceCounts = new List<DebugResourceCount>();
        private List<DebugStorageCount> storageCounts = new List<DebugStorageCount>();
        private List<DebugUpgradeTypeCount> upgradeTypeCounts = new List<DebugUpgradeTypeCount>();

        [System.Diagnostics.Conditional("DEBUG")]
        public void RemoveVillageEntity(VillageBuildingEntity building)
        {
            if (building == null)
            {
                Log.ErrorNullRef(LogTag.Debug, "VillageBuildingEntity", this);
                return;
            }
            RemoveDebugVillageText(building, resourceCounts, resourceCountPrefab);
            RemoveDebugVillageText(building, storageCounts, storageCountPrefab);
            RemoveDebugVillageText(building, upgradeTypeCounts, upgradeTypeCountPrefab);
        }

        private static void RemoveDebugVillageText<T>(VillageBuildingEntity building, List<T> texts, GameObject prefab) where T : DebugVillageText
        {
            // Only the first overlay for the building is removed; a building added twice keeps its
            // second overlay.
            var text = texts.FindFirstOrDefault(count => count.VillageBuildingEntity == building);
            if (text != null)
            {
                // Returned under the prefab it was created from, which matches the Get call in
                // AddVillageText.
                PoolService.Put(prefab, text.GameObject);
                texts.Remove(text);
            }
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public void AddVillageEntity(VillageBuildingEntity building)
        {
            if (building == null)
            {
                Log.ErrorNullRef(LogTag.Debug, "building", this);
                return;
            }
            var upgrade = building.Upgrade;
            if (upgrade == null)
            {
                Log.ErrorNullRef(LogTag.Debug, "upgrade", this);
                return;
            }

            // The checks are independent, so one building can get several overlays.
            if (Harvest.Instance.IsCurrencyMine(upgrade))
            {
                AddVillageText(building, resourceCounts, resourceCountPrefab, parent);
            }

            if (Harvest.Instance.IsCurrencyStorage(upgrade))
            {
                AddVillageText(building, storageCounts, storageCountPrefab, parent);
            }

            if (building.UpgradeType != UpgradeType.None)
            {
                AddVillageText(building, upgradeTypeCounts, upgradeTypeCountPrefab, parent);
            }
        }

        private static void AddVillageText<T>(VillageBuildingEntity building, List<T> texts, GameObject prefab, Transform parent) where T : DebugVillageText
        {
            // The anchor is needed to position the text; without it nothing is created.
            if (building.HarvestNumberPoint == null)
            {
                Log.ErrorNullRef(LogTag.Debug, "building.HarvestNumberPoint on " + building, building);
                return;
                
            }
            // The anchor's world position is converted to parent-local coordinates before the
            // pooled object is placed under parent.
            var uiComponent = PoolService.Get(prefab, parent, parent.InverseTransformPoint(building.HarvestNumberPoint.position), Quaternion.identity, Vector3.one);
            var script = uiComponent.GetComponent<T>();
            if (script == null)
            {
                Log.ErrorNullRef(LogTag.Debug, "T", null);
                return;
            }
            // Binding the building lets the text's Update start drawing and lets
            // RemoveDebugVillageText find the overlay later.
            script.VillageBuildingEntity = building;
            texts.Add(script);
        }
    }
}
