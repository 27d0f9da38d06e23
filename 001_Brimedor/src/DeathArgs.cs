/*
 * Plain fields grouped for one death; the class holds no logic.
 */
using TrollsModel.Rules;
using UnityEngine;

public class DeathArgs
{
	public Death Death;
	public Vector2 Grid;
	public Unit Unit;
	public bool Suicide;
}
