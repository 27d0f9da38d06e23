/*
 * Holds one instance of each upgrade-panel state and exposes methods that feed one state its data
 * and then call its Initialize. Initialize switches that state's configured objects on and others
 * off. Upgrade is set by the in-progress and completed paths, and Type reads the rule of that
 * upgrade. LateUpdate keeps the in-progress slider current every frame.
 */
using System;
using JetBrains.Annotations;
using Brimedor.StateMachine;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;
using FSMState = Brimedor.StateMachine.FSMState;

namespace Brimedor.Village
{
    public class AvailableUpgradeEntry : BehaviourExt
    {
        public Upgrade Upgrade { get; set; }
        public UpgradeType Type
        {
            get
            {
                // Reads the current Upgrade, so callers assign Upgrade before reading Type. With
                // no matching rule this returns the default UpgradeType.
                var rule = Upgrades.UpgradeRule(Upgrade);
                return rule == null ? default(UpgradeType) : rule.Type;
            }
        }

        [SerializeField, State("Brimedor.Village", null)] private InProgress progress;
        [SerializeField, State("Brimedor.Village", null)] private Collect collect;
        [SerializeField, State("Brimedor.Village", null)] private WorkerReady workerReady;
        [SerializeField, State("Brimedor.Village", null)] private BuildingReady buildingReady;
        [SerializeField, State("Brimedor.Village", null)] private CurrentUpgradeState busy;
        [SerializeField, State("Brimedor.Village", null)] private HireWorker hireWorker;
    

        [UsedImplicitly]
        public void LateUpdate()
        {
            // Called every frame whatever state is shown; InProgress.LateUpdate does nothing while
            // its Upgrade is null.
            progress.LateUpdate();
        }

        public void UpdateWorker()
        {
            workerReady.Initialize();
        }

        public void UpdateHireWorker()
        {
            hireWorker.Initialize();
        }

        public void UpdateBuilding(UpgradeType source)
        {
            buildingReady.UpgradeType = source;
            buildingReady.Initialize();
        }

        /// <summary>
        /// Finds the first village entity rule whose upgrade types include this upgrade's type;
        /// that rule becomes the source preview and the upgrade becomes the target.
        /// </summary>
        public void UpdateInProgress(Upgrade data)
        {
            Upgrade = data;
            var upgradeType = Type;
            var villageEntity = Rules.VillageEntities.FindFirstOrDefault(entity => entity.Value.IsAnyUpgradeType(upgradeType));
            progress.VillageEntityRule = villageEntity;
            progress.Upgrade = data;
            progress.Initialize();
        }

        /// <summary>
        /// Same lookup as UpdateInProgress, but it feeds the Collect state for a finished upgrade.
        /// </summary>
        public void UpdateCompleted(Upgrade data)
        {
            Upgrade = data;
            var upgradeType = Type;
            var villageEntity = Rules.VillageEntities.FindFirstOrDefault(entity => entity.Value.IsAnyUpgradeType(upgradeType));
            collect.VillageEntityRule = villageEntity;
            collect.Upgrade = data;
            collect.Initialize();
        }
    }
}
