/*
 * Events that can fire a unit effect trigger; None, value 0, is the default.
 */
namespace TrollsModel.Rules
{
    public enum UnitEffectTriggerType
    {
        None,
        Spawn,
        Death,
        Injured,
    }
}
