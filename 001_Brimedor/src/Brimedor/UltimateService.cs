using TrollsModel.Rules;

namespace Brimedor
{
    /// <summary>
    /// Exposes spell rules through the shared entity service as the ultimate upgrade type.
    /// </summary>
    public class UltimateService : AbstractEntityService<UltimateService, SpellRule>
    {
        public override System.Collections.Generic.IEnumerable<SpellRule> All()
        {
            return Rules.Spells.Values;
        }

        protected override UpgradeType Type()
        {
            return UpgradeType.Ultimate;
        }
    }
}
