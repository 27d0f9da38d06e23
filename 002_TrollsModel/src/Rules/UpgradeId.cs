/*
 * Identifies each upgrade by a fixed number. The members form one numbering from 1 to 40 with no
 * gaps. Because every value is written out, reordering members changes nothing. Changing a number,
 * however, changes what any stored or transmitted value refers to.
 */
namespace TrollsModel.Rules
{
    public enum UpgradeId
    {
        /// <summary>
        /// None is 0, the default for an unset UpgradeId field.
        /// </summary>
        None = 0,
        Barracks = 1,
        DragonDen = 2,
        GemMine = 3,
        GoldMine1 = 4,
        GoldMine2 = 5,
        GoldMine3 = 6,
        GoldStorage = 7,
        Market = 8,
        SupplyFarm1 = 9,
        SupplyFarm2 = 10,
        SupplyFarm3 = 11,
        SupplyStorage = 12,
        TownHall = 13,
        WizardTower = 14,
        SpellFreeze = 15,
        SpellPyroblast = 16,
        SpellRoot = 17,
        SpellShock = 18,
        TrollDragonFire = 19,
        TrollEmmaTrilane = 20,
        TrollFighterBrute = 21,
        TrollFuseBomb = 22,
        TrollHildurBounce = 23,
        TrollRockShield = 24,
        TrollShamanLightning = 25,
        TrollSlingshotFrost = 26,
        TrollSlingshotMulti = 27,
        TutorialPyroblast = 28,
        TutorialRagnarok = 29,
        UltimateRagnarok = 30,
        DwarfCave = 31,
        MojoHut = 32,
        TrollCauldronFire = 33,
        TrollRockMolten = 34,
        TrollShamanFire = 35,
        TrollFighterTank = 36,
        SpellHammer = 37,
        /// <summary>
        /// Next new upgrade takes 41.
        /// </summary>
        SpellFlameStrike = 38,
        Knight = 39,
        EliteGuardian = 40,
    }
}
