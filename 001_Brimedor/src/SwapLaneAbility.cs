/*
 * Moves a unit to another lane by delegating the walk to the unit's MoveToPointAbility and waiting
 * for that cast to finish. It then applies effects to the unit's target and finishes. The
 * destination depends on the rule's mode: a random lane within a configured range, the lane of the
 * target found in IsValid, or, by default, a neighbouring lane. Interrupting this ability also
 * interrupts the delegated move.
 */
using System;
using System.Collections;
using UnityEngine;

public class SwapLaneAbility : Ability
{
	Ability move;

	IEffectTarget target;

	public override bool IsValid(AbilityArgs args)
	{
		if (!base.IsValid(args))
			return false;
		
		var rule = Rule.SwapLaneParameters;
		if (rule != null && rule.Mode == TrollsModel.Rules.AbilityParametersSwapLaneRule.AbilityParametersSwapLaneMode.EnemyLane)
		{
			// Only EnemyLane mode caches a target here; Action later reads the unit found at
			// validation time.
			target = FindTarget();
			return target.HasTarget;
		}

		return true;
	}

	protected override void DoAction()
	{
		StartPausableCoroutine(Action());
	}

	IEnumerator Action ()
	{
		var fromLane = (int)Unit.Grid.y;
		
		var rule = Rule.SwapLaneParameters;
		
		int toLane;
		
		switch (rule != null ? rule.Mode : TrollsModel.Rules.AbilityParametersSwapLaneRule.AbilityParametersSwapLaneMode.Default)
		{
			case TrollsModel.Rules.AbilityParametersSwapLaneRule.AbilityParametersSwapLaneMode.LaneRange:
				var minLane = rule != null ? rule.MinLane : (int)PausableSingleton<Stage>.Instance.TotalField.yMin;
				var maxLane = rule != null ? rule.MaxLane : (int)PausableSingleton<Stage>.Instance.TotalField.yMax;
				// Integer Random.Range excludes its upper bound, hence the + 1; for example,
				// MinLane 1 and MaxLane 3 yield 1, 2 or 3.
				toLane = UnityEngine.Random.Range(minLane, maxLane + 1);
				break;
			case TrollsModel.Rules.AbilityParametersSwapLaneRule.AbilityParametersSwapLaneMode.EnemyLane:
				toLane = Mathf.FloorToInt(target.Unit.Grid.y);
				break;
			default:
				
				// At or below the field's bottom the unit goes to lane 1; at or above the top, to
				// MaxRow - 1; otherwise one lane up or down at random.
				if (fromLane <= (int)PausableSingleton<Stage>.Instance.TotalField.yMin)
				{
					toLane = 1;
				}
				else
				if (fromLane >= (int)PausableSingleton<Stage>.Instance.TotalField.yMax)
				{
					toLane = PausableSingleton<Stage>.Instance.GeneratedLevel.Lane.MaxRow - 1;
				}
				else
				{
					toLane = fromLane + (UnityEngine.Random.value > 0.5f ? 1 : -1);
				}
				
				break;
		}
		
		// If the chosen lane equals the current one, for example an enemy in the same lane, no
		// move is cast but effects still apply.
		if (toLane != Unit.Grid.y)
		{
			Vector2 toPos = Unit.Position;
			// A non-negative TargetColumn sets an absolute x; otherwise the unit steps one cell
			// forward in its facing direction.
			if (rule != null && rule.TargetColumn >= 0)
			{
				toPos = new Vector2(rule.TargetColumn, toLane);
			}
			else
			{
				toPos.x += Unit.Facing == TrollsModel.Facing.Right ? 1 : -1;
				toPos.y = new Vector2(0, toLane).y;
			}
			
			move = this.Unit.GetComponent<MoveToPointAbility>();
			move.Cast(new AbilityArgs { UsePosition = true, Position = toPos, Index = 1 });
			
			while (!move.FinishedCast)
			{
				yield return null;
			}
		}
		
		ApplyAbilityEffects(Unit.Target);
		OnFinishedAction();
	}

	protected override void DoInterrupt()
	{
		if (move)
		{
			move.Interrupt();
		}
		
		base.DoInterrupt();
	}
}
