/*
 * Always valid. Its action skips base.DoAction, then finishes after one frame and removes itself
 * from the unit's AI.
 */
using System.Collections;

public class AppearanceAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		return true;
	}

	protected override void DoAction()
	{
		StartPausableCoroutine(Action());
	}

	private IEnumerator Action()
	{
		yield return null;
	    OnFinishedAction();
		this.Unit.AI.RemoveAbility(this);
	}
}
