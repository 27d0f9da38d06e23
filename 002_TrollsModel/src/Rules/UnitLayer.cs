/*
 * Explicit layer numbers for units; the values 7 to 13 are not assigned.
 */
namespace TrollsModel.Rules
{
    public enum UnitLayer
    {
        Front = 0,
        Projectile = 1,
        TileFront = 2,
        SpecialViking = 3,
        Viking = 4,
        Troll = 5,
        LargeViking = 6,
        Corpse = 14,
        Back = 15
    }
}
