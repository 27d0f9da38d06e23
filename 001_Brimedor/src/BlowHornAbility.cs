/// <summary>
/// Runs the base action, then removes itself from the unit's AI, so it acts once.
/// </summary>
public class BlowHornAbility : Ability
{
	protected override void DoAction()
	{
		base.DoAction();
		this.Unit.AI.RemoveAbility(this);
	}
}
