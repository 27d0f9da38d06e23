/*
 * Unit allegiance, with None as default, and hostile or friendly targeting.
 */
namespace TrollsModel.Rules
{
    public enum UnitSide
    {
        None,
        Player,
        Enemy
    }

    public enum UnitSideTargeting
    {
        Hostile,
        Friendly
    }
}
