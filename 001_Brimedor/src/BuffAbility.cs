/// <summary>
/// Valid only when the base checks pass and the ability is also ready.
/// </summary>
public class BuffAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		return base.IsValid(args) && IsReady;
	}

	protected override void DoAction()
	{
		base.DoAction();
	}
}
