/*
 * Logic for a duration effect that alternates on each Step. The first Step hits the leftmost
 * Viking not yet in hitUnits, and the next hits a random point on the total field. When no unhit
 * Viking is left, the list is cleared and the search runs again, so hits cycle through the
 * Vikings. With no Viking at all, a random point is hit instead.
 */
using System.Collections.Generic;
using TrollsModel.Rules;
using UnityEngine;

public class BarrageEffect : IEffectLogic
{
	/// <summary>
	/// False at first, so the first Step aims at a Viking.
	/// </summary>
	private bool targetRandom;
	/// <summary>
	/// Vikings hit in the current round; given to the matcher and cleared when the search comes
	/// back empty.
	/// </summary>
	private readonly List<Unit> hitUnits = new List<Unit>();

	public BarrageEffect(DurationEffect state)
	{
		State = state;
	}

	private DurationEffect State { get; set; }

	public void Step()
    {
	    if (targetRandom)
	    {
	        PausableSingleton<GameEffects>.Instance.ApplyEffect(State.Source,
                new PositionEffectTarget(RectHelper.RandomValue(PausableSingleton<Stage>.Instance.TotalField)), 
                State.EffectRule,
                true);
	    }
	    else
	    {
            UnitSideMatcher condition = new UnitSideMatcher(UnitSide.Vikings, TargetingSelectionType.Left, hitUnits: hitUnits);
            Viking leftmostViking = PausableSingleton<Stage>.Instance.Registry.FindLeftmostViking(condition);
            if (leftmostViking != null)
            {
                hitUnits.Add(leftmostViking);
                PausableSingleton<GameEffects>.Instance.ApplyEffect(State.Source,
                    leftmostViking.Target, State.EffectRule,
                    true);
            }
            else
            {
                // Starts a new round so that previously hit Vikings can be chosen again.
                hitUnits.Clear();
                leftmostViking = PausableSingleton<Stage>.Instance.Registry.FindLeftmostViking(condition);
                if (leftmostViking != null)
                {
                    hitUnits.Add(leftmostViking);
                    PausableSingleton<GameEffects>.Instance.ApplyEffect(State.Source,
                        leftmostViking.Target, State.EffectRule,
                        true);
                }
                else
                {
                    // No Viking matches even after the reset, so a random point is hit instead.
                    PausableSingleton<GameEffects>.Instance.ApplyEffect(State.Source,
                        new PositionEffectTarget(RectHelper.RandomValue(PausableSingleton<Stage>.Instance.TotalField)),
                        State.EffectRule,
                        true);
                }
            }
	    }

        // Flips the mode so that the next Step uses the other kind of target.
        targetRandom = !targetRandom;
    }    	
}
