/*
 * Spawns fireballs as children at a fixed interval, each flying from Offset toward the ability's
 * front range, and tracks them through their Dead event. After OnStopEffect it stops spawning and
 * destroys itself once no balls remain. SetAbility must run before the first spawn, because the
 * range is read from the ability.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class FirebreathAnimation : PausableBehaviour 
{
	public float Offset;
	public float Frequency;
	public GameObject Fireball;
	
	private float last;
	private Ability ability;
	private bool terminated;
	
	private List<FirebreathBallAnimation> balls = new List<FirebreathBallAnimation>();
	
	public FirebreathAnimation()
	{
	}
	
	protected override void PausableUpdate()
	{
		if(terminated)
		{
			if(balls.Count == 0)
			{
				PoolService.Destroy(GameObject);
			}
			return;
		}
		// Example: Frequency 0.2 with last at 1.0 spawns on the first frame after 1.2 s.
		if(Time.time > last + Frequency)
		{
			last = Time.time;
			GameObject ball = PoolService.Instantiate(Fireball) as GameObject;
			ball.transform.parent = Transform;
			ball.transform.localPosition = Vector3.zero;
			FirebreathBallAnimation animation = ball.GetComponent<FirebreathBallAnimation>();
			// The ball removes itself from balls through this handler when it is destroyed.
			animation.Dead += new System.Action<FirebreathBallAnimation>(BallDead);
			animation.StartX = Offset;
			animation.EndX = ability.Rule.Effects[0].Targeting.FrontRange;
			balls.Add(animation);
		}
		if(this.ability != null)
        {
			if( ability.LastTargets != null && ability.LastTargets.HasTarget)
			{
				// While the ability has targets, every live ball's end is moved to half a unit
				// past the rule's front range.
				float endX = 0.5f + ability.Rule.Targeting.FrontRange;
				foreach(FirebreathBallAnimation ball in balls)
				{
					ball.EndX = endX;
				}
			}
		}
	}
	
	private void OnStopEffect()
	{
		terminated = true;
	}
	
	private void BallDead(FirebreathBallAnimation ball)
	{
		balls.Remove(ball);
	}
	
	public void SetAbility(Ability ability)
	{
		this.ability = ability;
	}
}
