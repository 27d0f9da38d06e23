/// <summary>
/// Ability descriptor with no settings whose Logic resolves to GenericAbility.
/// </summary>
public class GenericAbilityDesc : AbilityDesc
{
    public override System.Type Logic { get { return typeof (GenericAbility); } }
}
