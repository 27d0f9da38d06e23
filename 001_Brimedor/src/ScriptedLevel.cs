/*
 * Abstract pausable base holding a serialized level name and view-once flag.
 */
using UnityEngine;
using JetBrains.Annotations;
using TrollsModel;
using TrollsModel.Rules;

public abstract class ScriptedLevel : PausableBehaviour
{
	[SerializeField]
	private string LevelName;
	[SerializeField]
	protected bool viewOnce = false;
}
