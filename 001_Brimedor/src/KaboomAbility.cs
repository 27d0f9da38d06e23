/*
 * Ability that is valid only when the base check passes and it has a target; casting runs the base
 * cast and then detaches the unit's item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TrollsModel;

public class KaboomAbility : Ability
{
	Vector2 center;

	IEnumerable<Unit> targets;

	/// <summary>
	/// Returns the owning unit's grid while a unit is set; the stored value from the setter is
	/// returned only when Unit is null.
	/// </summary>
	public Vector2 Center
	{
		get
		{
			return Unit != null ? Unit.Grid : center;
		}
		set
		{
			center = value;
		}
	}

	public override bool IsValid(AbilityArgs args)
	{
		if (! base.IsValid(args))
			return false;
		return HasTarget();
	}

	protected override void DoCast()
	{
		base.DoCast();

		if (Unit != null)
			Unit.DetachItem();
	}

	protected override void DoAction()
	{
		base.DoAction();
	}
}
