/*
 * Teleport-style move. DoAction reserves the target grid for trolls and parks the unit at x = 20
 * on the target row; DoFinish then places it at the target position or grid cell. IsValid skips
 * the base check and rejects only trolls that target a reserved cell.
 */
using UnityEngine;

public class MoveTeleportationAbility : Ability
{
	public override bool IsValid(AbilityArgs args)
	{
		if (this.Unit is Troll && PausableSingleton<Stage>.Instance.Registry.IsReserved(args.Grid))
			return false;

		return true;
	}

	protected override void DoCast()
	{
		base.DoCast();
	}

	protected override void DoAction()
	{
		base.DoAction();

		if (this.Unit is Troll)
			PausableSingleton<Stage>.Instance.Registry.Reserve(Args.Grid, (Troll)this.Unit);

		this.Unit.Position = new Vector2(20, Args.Grid.y);
	}

	protected override void DoFinish()
	{
		Vector2 toPoint = Args.UsePosition ? Args.Position : Args.Grid;
		
		this.Unit.Position = toPoint;

		this.Unit.Position = toPoint;
		
		base.DoFinish();
	}
}
