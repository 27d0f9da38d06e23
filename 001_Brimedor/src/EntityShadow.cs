/*
 * Holds a shadow's sprite renderer, game object and transform for an owner. Through it the owner
 * places the shadow at a ground point, sets its sorting layer and order, and reads or sets its
 * alpha through IAlpha.
 */
using System;
using UnityEngine;

[Serializable]
public class EntityShadow : IAlpha {
	[SerializeField]
	private SpriteRenderer render;

	[SerializeField]
	private GameObject gameObject;

	[SerializeField]
	private Transform transform;

	public SpriteRenderer Render
	{
		get { return render; }
		set { render = value; }
	}

	public GameObject GameObject
	{
		get { return gameObject; }
		set { gameObject = value; }
	}

	public Transform Transform
	{
		get { return transform; }
		set { transform = value; }
	}

	public void UpdatePosition(Vector2 groundPosition) {
		// The Vector2 converts to a world position with z 0.
		Transform.position = groundPosition;
	}

	public Vector3 LocalPosition {
		get { return Transform.localPosition; }
	}

	public void UpdateSortOrder(int sortingLayerID, int sortOrder) {
		Render.sortingLayerID = sortingLayerID;
		Render.sortingOrder = sortOrder;
	}

	public float Alpha {
		get { return Render.color.a; }
		set { RenderUtils.SetAlpha(Render, value); }
	}
}
