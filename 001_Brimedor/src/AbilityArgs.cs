using UnityEngine;

/// <summary>
/// Per-cast parameters. EmptyArgs is shared, so it must never be written to.
/// </summary>
public class AbilityArgs
{
	public Unit Target;
	public bool UsePosition;
	public Vector2 Position;
	public float Float;
	public int Int;
	public int State;

	// Used by targeting rule to mark the global index when using multi target
	private int index = -1;
	public static readonly AbilityArgs EmptyArgs = new AbilityArgs();

	public Vector2 Grid { get; set; }
	public int Index { get { return index; } set { index = value; } }

	public float Height { get; set; }
	public float Duration { get; set; }	
}
