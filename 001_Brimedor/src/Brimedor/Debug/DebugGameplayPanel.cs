/*
 * Debug panel for gameplay that builds no components of its own.
 */
using UnityEngine.Events;

namespace Brimedor.Debug
{
    public class DebugGameplayPanel : AbstractDebugComponentPanel<DebugGameplayPanel>
    {
        protected override void CreateComponents()
        {
        }
    }
}
