/*
 * Ability whose action only runs the base class action.
 */
using UnityEngine;


using TrollsModel;

public class SpawnAmbushAbility : Ability
{
	protected override void DoAction()
	{
		base.DoAction();
	}
}
