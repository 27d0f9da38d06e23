/*
 * Debug-only overlay service that places pooled status bar objects over game units. It keeps one
 * bar per unit in a dictionary so each bar can be found again. Call sites of the methods marked
 * Conditional("DEBUG") are dropped when DEBUG is not defined.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Brimedor.Debug
{
    [UsedImplicitly]
    public class DebugGameOverlay : ServiceSingleton<DebugGameOverlay>
    {
        [SerializeField]
        private GameObject statusbarPrefab;

        [SerializeField]
        private GameObject abilitybarPrefab;

        [SerializeField]
        private Transform parent;

        /// <summary>
        /// Keyed by unit, so Dictionary.Add in AddStatusbar throws if the same unit is added twice.
        /// </summary>
        private Dictionary<Unit, GameObject> statusbars = new Dictionary<Unit, GameObject>();
        private Dictionary<Ability, GameObject> abilitybars = new Dictionary<Ability, GameObject>();

        [System.Diagnostics.Conditional("DEBUG")]
        public void AddUnit(Unit unit)
        {
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public void AddAbility(Ability ability)
        {
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void AddStatusbar(Unit unit)
        {
            // The unit position plus the anchor's world position is converted into parent-local
            // coordinates before it goes to the pool together with parent.
            var uiComponent = PoolService.Get(statusbarPrefab, parent, parent.InverseTransformPoint(unit.Position + (Vector2)unit.StatusbarPoint.position), Quaternion.identity, Vector3.one);
            var statusbarScript = uiComponent.GetComponent<DebugStatusbar>();
            if (statusbarScript == null)
            {
                // A prefab without DebugStatusbar logs an error and leaves the unit unregistered.
                Log.ErrorNullRef(LogTag.Debug, "Statusbar", this);
                return;
            }
            statusbarScript.Unit = unit;
            statusbars.Add(unit, uiComponent);
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public void RemoveUnit(Unit unit)
        {
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public void RemoveAbility(Ability ability)
        {
        }
    }
}
