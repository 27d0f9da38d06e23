/*
 * Enumerates six rule kinds, five Apply actions plus Fx.
 */
namespace TrollsModel.Rules
{
    public enum RuleType
    {
        ApplyAttack,
        ApplyBuff,
        ApplyHeal,
        ApplyKnockback,
        ApplySpawn,
        Fx
    }
}
