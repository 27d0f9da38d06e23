/*
 * Holds the scene references for one village entity and answers where things on it should appear.
 * Status icon, ground and tutorial arrow points fall back to the entity's own Transform when
 * unset. The gizmo area prefers the building's current gizmo size, and the upgrade-complete point
 * is moved under that area when it is read. The class also flips the visuals horizontally,
 * forwards level and storage fill changes to the Building, toggles the content object and fires
 * the select animation.
 */
using System.Collections.Generic;
using Polyglot;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brimedor.Village {
    public class VillageEntitySettings : BehaviourExt {
        [SerializeField] private GameObject content;
        [SerializeField] private Transform flippedTransform;
        [SerializeField] private Button button;
        [SerializeField] private RectTransform gizmoSize;
        [SerializeField] private Building building;
        [SerializeField] private Transform harvestNumberPoint;
        [SerializeField] private RectTransform upgradeCompletePoint;
        [SerializeField] private Transform statusIconPoint;
        [SerializeField] private Transform groundPoint;
        [SerializeField] private TutorialElement tutorialElement;
        [SerializeField] private Animator animator;

        public GameObject Content {
            get { return content; }
            set { content = value; }
        }

        public Transform FlippedTransform {
            get { return flippedTransform; }
            set { flippedTransform = value; }
        }

        public Button Button {
            get { return button; }
            set { button = value; }
        }

        public RectTransform GizmoSize {
            get {
                // When a building is assigned and reports a current gizmo size, that rect wins, so
                // the serialized rect is only the fallback.
                if (building != null && Building.CurrentGizmoSize != null) {
                    return Building.CurrentGizmoSize;
                }
                return gizmoSize;
            }
            set { gizmoSize = value; }
        }

        public Building Building {
            get { return building; }
            set { building = value; }
        }

        public Transform HarvestNumberPoint {
            get { return harvestNumberPoint; }
            set { harvestNumberPoint = value; }
        }

        public RectTransform UpgradeCompletePoint {
            get {
                var p = upgradeCompletePoint;
                var t = GizmoSize;
                // Reading this property reparents the point under the current gizmo area whenever
                // that area has changed. Passing false keeps the point's local values rather than
                // its world position, and it is then reset to the area's anchor.
                if (p.parent != t) {
                    p.SetParent(t, false);
                    p.anchoredPosition = Vector3.zero;
                }

                return p;
            }
            set { upgradeCompletePoint = value; }
        }

        public Transform StatusIconPoint {
            get {
                if (statusIconPoint == null) {
                    return Transform;
                }
                return statusIconPoint;
            }
            set { statusIconPoint = value; }
        }

        public Transform GroundPoint {
            get {
                if (groundPoint == null) {
                    return Transform;
                }
                return groundPoint;
            }
            set { groundPoint = value; }
        }

        public TutorialElement TutorialElement {
            get { return tutorialElement; }
            set { tutorialElement = value; }
        }

        public Transform ArrowPoint {
            get {
                if (TutorialElement == null) {
                    return Transform;
                }
                return TutorialElement.ArrowPoint;
            }
        }

        public bool Flipped {
            set {
                if (FlippedTransform != null) {
                    var flippedScale = FlippedTransform.localScale;
                    // Only the sign of x changes, taken from its absolute value, so setting the
                    // same value twice is stable: an x of 2 or -2 becomes -2 for true and 2 for
                    // false. The status icon point gets the same scale; that is the entity's own
                    // Transform when no icon point is set.
                    var s = new Vector3((value ? -1 : 1)*Mathf.Abs(flippedScale.x), flippedScale.y, flippedScale.z);
                    FlippedTransform.localScale = s;
                    StatusIconPoint.localScale = s;
                }
            }
        }

        public void UpdateResourceStorage(float percentage) {
            if (Building == null) {
                Log.ErrorNullRef("Village", "Building for " + this, this);
                return;
            }
            Building.UpdateResourceStorage(percentage);
        }

        public void SetActive(bool isBuildingShowing) {
            content.SetActive(isBuildingShowing);
        }

        public void UpdateBuilding(int level) {
            if (this.Building == null) {
                return;
            }
            
            this.Building.UpdateBuilding(level);
        }

        public void Select() {
            if (animator != null) {
                animator.SetTrigger("Select");    
            }
        }

        public void SetDecolor(float decolorAmount) {
        }
        
        public void UpdateResourceStorage(Upgrade upgrade)
        {
            BuildingLevelRule levelRule = BuildingService.LevelRule(upgrade);
            // Nothing is updated for a null upgrade, a missing level rule or level 0.
            if (upgrade != null && levelRule != null && upgrade.Level > 0)
            {
                if (Harvest.Instance.IsCurrencyMine(upgrade))
                {
                    // A mine's fill is its held amount over the level's capacity, divided as
                    // floats: 150 / 600 gives 0.25.
                    UpdateResourceStorage(upgrade.CurrencyAmount / (float)levelRule.CurrencyCapacity);
                }
                else if (Harvest.Instance.IsCurrencyStorage(upgrade))
                {
                    Dictionary<Currency, int> storage = levelRule.Storage;
                    if (storage != null)
                    {
                        // Storage buildings get one fill call per currency entry: the player's
                        // current amount of that currency over the level's limit, so 500 / 1000
                        // gives 0.5.
                        foreach (var pair in storage)
                        {
                            UpdateResourceStorage(Currencies.Get(pair.Key) / (float)pair.Value);
                        }
                    }
                }
            }
        }
    }
}
