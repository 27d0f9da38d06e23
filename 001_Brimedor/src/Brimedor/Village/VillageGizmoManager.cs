/*
 * Manages the pooled gizmos attached to village entities. A gizmo is created when an upgrade or
 * campaign starts, or when an upgradable entity is selected, and it is opened for the newly
 * selected entity. On deselection it is only closed while its upgrade is running; otherwise, and
 * on upgrade completion, it is closed and returned to the pool after a short delay. The entity's
 * Gizmo property is the shared state these paths read and write. The tutorial methods point arrows
 * at buttons on the selected entity's gizmo.
 */
using System.Collections;
using TrollsModel;
using TrollsModel.TutorialRules;
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.Village {
    public class VillageGizmoManager : Singleton<VillageGizmoManager> {
        [SerializeField] private Transform content;
        [SerializeField] private GameObject gizmoPrefab;
        [SerializeField] private Camera gizmoCamera;

        /// <summary>
        /// Upgrade events are unsubscribed before subscribing, so a repeated Initialize leaves only
        /// one handler each.
        /// </summary>
        protected override void Initialize() {
            VillageEntityPanel.Instance.AddSelectionChanged(SelectionChanged);
            Upgrades.UpgradeStarted -= UpgradeStarted;
            Upgrades.UpgradeStarted += UpgradeStarted;
            Upgrades.UpgradeCompleted -= UpgradeCompleted;
            Upgrades.UpgradeCompleted += UpgradeCompleted;
        }

        private void OnButtonPanelToggle(bool arg0) {
            var entities = VillageEntityPanel.Instance.VillageEntities;
            for (int i = 0; i < entities.Count; i++) {
                var entity = entities[i];
                // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                if (entity != null && entity.Gizmo != null) {
                    RemoveOldGizmo(entity);
                }
            }
        }

        private void UpgradeCompleted(Upgrade obj) {
            VillageEntity en = VillageEntityPanel.Instance.FindVillageEntity(obj);
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (en != null && en.Gizmo != null) {
                StartCoroutine(RemoveGizmo(en));
            }
        }

        public void CampaignStarted(VillageEntity entity) {
            AddGizmo(entity);
        }

        public void UpgradeStarted(VillageEntity entity) {
            AddGizmo(entity);
        }

        /// <summary>
        /// Upgrade events arrive as model data, so the matching scene entity is looked up first; if
        /// none is found, no gizmo is added.
        /// </summary>
        private void UpgradeStarted(Upgrade data) {
            AddGizmo(data);
        }

        private void SelectionChanged(VillageEntity old, VillageEntity selectedEntity) {
            // Old and new are the same and old has a gizmo
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (old == selectedEntity && old != null && old.Gizmo != null) {
                return;
            }
            RemoveOldGizmo(old);
            OpenNewGizmo(selectedEntity);
        }

        private void RemoveOldGizmo(VillageEntity old) {
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (old != null && old.Gizmo != null && old.Upgrade != null) {
                // A gizmo whose upgrade has started stays attached to the entity, so it is still
                // there when UpgradeCompleted later removes it.
                if (old.Upgrade.Started) {
                    // close but dont remove, we want to see the working text animation
                    old.Gizmo.Close();
                } else {
                    StartCoroutine(RemoveGizmo(old));
                }
            }
        }

        private void OpenNewGizmo(VillageEntity selectedEntity) {
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (selectedEntity != null) {
                // Shops and coming-soon entities are skipped too, and any gizmo they already have
                // is not opened here.
                if (selectedEntity.IsCampaign || selectedEntity.IsShop || selectedEntity.ComingSoon) {
                    // dont make gizmo for campaigns
                    return;
                }

                // Only entities with upgrade data get a new gizmo. An existing gizmo, such as one
                // kept by a running upgrade, is reused and reopened.
                if (selectedEntity.Upgrade != null && selectedEntity.Gizmo == null) {
                    AddGizmo(selectedEntity);
                }

                if (selectedEntity.Gizmo != null) {
                    selectedEntity.Gizmo.Open();
                }
            }
        }

        private void AddGizmo(Upgrade obj) {
            VillageEntity entity = VillageEntityPanel.Instance.FindVillageEntity(obj);
            AddGizmo(entity);
        }

        private void AddGizmo(VillageEntity villageEntity) {
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (villageEntity != null && villageEntity.Gizmo == null) {
                villageEntity.Gizmo = CreateGizmo(villageEntity);
            }
        }

        private VillageEntityGizmo CreateGizmo(VillageEntity entity) {
            var gizmo = PoolService.Get<VillageEntityGizmo>(gizmoPrefab, content);
            // The entity is assigned before OnSpawn runs on the pooled instance.
            gizmo.VillageEntity = entity;
            gizmo.OnSpawn();
            return gizmo;
        }

        private IEnumerator RemoveGizmo(VillageEntity entity) {
            entity.Gizmo.Close();
            // The 0.1 second wait gives the close a moment before the object returns to the pool.
            // The null check covers another removal that finished during the wait, so the same
            // gizmo is not put back twice.
            yield return new WaitForSeconds(0.1f);
            if(entity.Gizmo != null)
            {
                PoolService.Put(gizmoPrefab, entity.Gizmo.GameObject);
                entity.Gizmo = null;
            }
        }

        /// <summary>
        /// Each ShowArrowAt method acts only when the selected entity's name equals the action's
        /// entity and its gizmo has the named button; otherwise it does nothing. The arrow is
        /// placed using the gizmo camera.
        /// </summary>
        public void ShowArrowAtUpgradeButton(TutorialActionRule action, string textKey) {
            VillageEntity selectedEntity = VillageEntityPanel.SelectedEntity;

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (selectedEntity != null && selectedEntity.Name == action.Entity) {
                VillageEntityGizmo gizmo = selectedEntity.Gizmo;
                // ReSharper disable ConditionIsAlwaysTrueOrFalse
                if (gizmo != null && gizmo.UpgradeButton != null) {
                    gizmo.UpgradeButton.ShowTutorial(gizmoCamera, action, textKey);
                }
                // ReSharper restore ConditionIsAlwaysTrueOrFalse
            }
        }

        public void ShowArrowAtSpeedupButton(TutorialActionRule action, string textKey) {
            VillageEntity selectedEntity = VillageEntityPanel.SelectedEntity;
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (selectedEntity != null && selectedEntity.Name == action.Entity) {
                VillageEntityGizmo gizmo = selectedEntity.Gizmo;
                if (gizmo != null && gizmo.SpeedupButton != null) {
                    gizmo.SpeedupButton.ShowTutorial(gizmoCamera, action, textKey);
                }
            }
        }

        public void ShowArrowAtBarracksButton(TutorialActionRule action, string textKey) {
            VillageEntity selectedEntity = VillageEntityPanel.SelectedEntity;

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (selectedEntity != null && selectedEntity.Name == action.Entity) {
                VillageEntityGizmo gizmo = selectedEntity.Gizmo;
                if (gizmo != null && gizmo.BarracksButton != null) {
                    gizmo.BarracksButton.ShowTutorial(gizmoCamera, action, textKey);
                }
            }
        }

        public void ShowArrowAtWizardTowerButton(TutorialActionRule action, string textKey) {
            VillageEntity selectedEntity = VillageEntityPanel.SelectedEntity;

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            if (selectedEntity != null && selectedEntity.Name == action.Entity) {
                VillageEntityGizmo gizmo = selectedEntity.Gizmo;
                // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                if (gizmo != null && gizmo.WizardTowerButton != null) {
                    gizmo.WizardTowerButton.ShowTutorial(gizmoCamera, action, textKey);
                }
            }
        }
    }
}
