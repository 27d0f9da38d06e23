/*
 * Combo ability that chains two abilities fetched from the unit with GetComponent. It first casts
 * OdinSendRavenAbility at the target's grid and waits for that cast to finish. It then casts
 * OdinFreezeAbility on the same spot and waits for both its action and its cast. Progress is kept
 * in Args.State, so a run that starts in the Freeze state skips the raven step. Interrupting
 * forwards the interrupt to whichever sub-abilities have been fetched.
 */
using UnityEngine;
using System.Collections;
using TrollsModel;

public class OdinMuninFreezeAbility : Ability
{
	Ability sendRaven;
	Ability freeze;
	
	enum State
	{
		Start,
		Freeze,
		Finished
	}
	
	public override bool IsValid(AbilityArgs args)
	{
		if (!base.IsValid(args))
		{
			return false;
		}
		
		IEffectTarget target = Targeting.FindTarget(this.Unit.Source, this.Unit.Target, Rule.Targeting, null);
		
		if (!target.HasTarget)
		{
			return false;
		}
		return true;
	}
	
	protected override void DoCast()
	{
		Unit target = FindTargetUnit();
		
		// The target's grid is fixed at cast time, and both sub-abilities use this cell even if
		// the target later moves.
		Args.Grid = target.Grid;
		
		base.DoCast();
	}
	
	protected override void DoAction()
	{
		base.DoAction();
		
		StartPausableCoroutine(Action());
	}
	
	IEnumerator Action()
	{
		if (Args.State == (int)State.Start)
		{
			Args.State = (int)State.Freeze;
			Args.Position = Args.Grid;
			sendRaven = this.Unit.GetComponent<OdinSendRavenAbility>();
			AbilityArgs sendRavenArgs = new AbilityArgs();
			sendRavenArgs.Index = 1;
			sendRavenArgs.Position = Args.Position;
			
			sendRaven.Cast(sendRavenArgs);
			
			while (!sendRaven.FinishedCast)
			{
				yield return null;
			}
		}
		if (Args.State == (int)State.Freeze)
		{
			freeze = this.Unit.GetComponent<OdinFreezeAbility>();
			freeze.Cast(new AbilityArgs{Position = Args.Position, Grid = Args.Grid});
			
			while (!freeze.FinishedAction)
			{
				yield return null;
			}
			
			// The state becomes Finished as soon as the freeze action completes, before the freeze
			// cast is done.
			Args.State = (int)State.Finished;
			
			while (!freeze.FinishedCast)
			{
				yield return null;
			}
		}
		
		OnFinishedAction();
	}
	
	protected override void DoInterrupt()
	{
		if (sendRaven)
		{
			sendRaven.Interrupt();
		}
		
		if (freeze)
		{
			freeze.Interrupt();
		}
		
		base.DoInterrupt();
	}
}
