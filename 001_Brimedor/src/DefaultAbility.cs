/*
 * Each action applies the rule's effects to a fresh target search. Without a While condition the
 * action finishes at once; with one, it stays open and is checked every frame until the condition
 * fails.
 */
using System.Collections;

public class DefaultAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		return (Rule.Targeting == null || HasTarget()) && base.IsValid(args);
	}

	protected override void DoAction()
	{
		base.DoAction();
		
		PausableSingleton<GameEffects>.Instance.ApplyEffects(Unit.Source, FindTarget(), Rule.Effects);

		if (Rule.While == null)
			OnFinishedAction();
		else
			StartPausableCoroutine(WaitWhile());
	}

	private System.Collections.IEnumerator WaitWhile()
	{
		while (CheckCondition(Rule.While))
			yield return null;

		OnFinishedAction();
	} 
}
