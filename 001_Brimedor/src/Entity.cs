/*
 * Base for placed game objects. The Position setter keeps the bounds centre, transform XY, grid
 * cell and Z depth in step, and Facing flips the transform's x scale. Subclasses supply their own
 * Z through GetZ and may replace the effect source and target, which start as no-op defaults.
 * PauseScripts and ResumeScripts pause or resume pausable coroutine behaviours on the object and
 * its direct children.
 */
using TrollsModel;
using UnityEngine;

public abstract class Entity : PausableBehaviour {
	private static int idCounter = 0;

	public EntityDesc Desc;
	private Vector2 gridPosition;
	private Facing facing;
	/// <summary>
	/// Taken from a static counter at construction, so the first entity gets 1.
	/// </summary>
	public readonly int Id = ++idCounter;

	public IEffectSource Source {
		get { return source; }
	}

	public IEffectTarget Target {
		get { return target; }
	}

	public Vector2 Position {
		get { return bounds.center; }
		set { SetPosition(value); }
	}

	private bool ChangableZ = true;

	public Rect Bounds {
		get { return bounds; }
		protected set { bounds = value; }
	}

	public Vector2 Size {
		get { return bounds.size; }
		// Resized about its centre, so Position stays where it was.
		protected set { Vector2 center = bounds.center; bounds.size = value; bounds.center = center; }
	}

	private Rect bounds = new Rect(Vector2.zero, new Vector2(1, 0.5f));

	public Facing Facing {
		get { return facing; }
		set {
			// Before the first placement, the scale is applied even when the value already
			// matches.
			if (Located && facing == value) {
				return;
			}

			facing = value;
			Transform.localScale = facing == Facing.Right ? Vector3.one : new Vector3(-1, 1, 1);
		}
	}

	public Vector2 Grid { get; protected set; }

	protected IEffectSource source = NoEffectSource.Default;
	protected IEffectTarget target = NoEffectTarget.Default;

	private void SetPosition(Vector2 position) {
		// On first placement the old position equals the new one, so no horizontal movement is
		// seen.
		Vector2 oldPosition = Located ? Position : position;
		Vector2 oldGrid = Located ? Grid : oldPosition;

		bounds.center = position;
		TransformHelper.SetXY(Transform, position);

		Grid = Vector2Helper.ToGrid(position);
		// gridPosition follows Grid only on a row change or first placement, so it keeps the
		// reference row's y.
		if (oldGrid.y != Grid.y || !Located) {
			gridPosition = Grid;
		}


		if (ChangableZ) {
			// The entity's own sorted Z is used only when it sits exactly on its row; a Troll
			// moving sideways or anything between rows gets a between-rows Z, chosen by whether it
			// is above the row.
			if (Mathf.Abs(Position.y - gridPosition.y) < Mathf.Epsilon &&
				!(this is Troll && Mathf.Abs(position.x - oldPosition.x) >= Mathf.Epsilon)) {
				TransformHelper.SetZ(Transform, GetZ(Grid.x, Grid.y));
			} else {
				TransformHelper.SetZ(Transform, ZSorter.GetBetweenZ(Grid.y, (position.y > gridPosition.y)));
			}
		}
		Located = true;
	}

	private bool Located { get; set; }

	protected abstract float GetZ(float gridX, float gridY);

	public virtual Facing DefaultFacing {
		get {
			return Facing.Right;
		}
	}

	public void PauseScripts()
	{
		foreach (var script in GetComponents<PausableCoroutineBehaviour>())
		{
			script.Pause();
		}
		// Only direct children are visited, not deeper descendants.
		for (int i = 0; i < Transform.childCount; i++)
		{
			var child = Transform.GetChild(i);
			var scripts = child.GetComponents<PausableCoroutineBehaviour>();
			for (var z = 0; z < scripts.Length; z++)
				scripts[z].Pause();
		}
	}

	public void ResumeScripts()
	{
		var scripts = GetComponents<PausableCoroutineBehaviour>();
		for (var z = 0; z < scripts.Length; z++)
			scripts[z].Resume();
		for (int i = 0; i < Transform.childCount; i++)
		{
			var child = Transform.GetChild(i);
			scripts = child.GetComponents<PausableCoroutineBehaviour>();
			for (var z = 0; z < scripts.Length; z++)
				scripts[z].Resume();
		}
	}
}
