/*
 * Area an effect targets: none, a single target, a lane, or three by three.
 */
using System;
using UnityEngine;

[SerializeField]
public enum TargetArea
{
	None,
	Single,
	Lane,
	ThreeTimesThree
}
