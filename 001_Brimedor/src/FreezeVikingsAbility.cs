/// <summary>
/// Freeze Vikings
/// </summary>
public class FreezeVikingsAbility : Ability
{
    /// <summary>
    /// Always reports the ability as valid for any arguments, without running the base checks.
    /// </summary>
    public override bool IsValid(AbilityArgs args)
    {
        return true;
    }

    protected override void DoAction()
    {

        base.DoAction();
    }
}
