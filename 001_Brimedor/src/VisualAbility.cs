/// <summary>
/// Ability subclass whose DoAction simply delegates to the base implementation.
/// </summary>
public class VisualAbility : Ability
{
    protected override void DoAction()
    {
        base.DoAction();
    }
}
