/// <summary>
/// Enrage
/// </summary>
public class EnrageAbility : Ability
{
    protected override void DoAction()
    {
        // Adds nothing to the base action.
        base.DoAction();
    }
}
