/*
 * Makes a piece of a unit break off and fall. OnDropPart detaches the piece's material from the
 * unit's MaterialEffect, then starts a pausable coroutine. The coroutine unparents the object and
 * moves it under gravity with a random spin for Length seconds, while a FadeInOut fades it over
 * the last FadeLength.
 */
using System;
using System.Collections;
using UnityEngine;

public class DropDamagedPart : PausableBehaviour {
	private const float gravity = -8f;
	private const float Length = .6f;
	private const float FadeLength = .2f;

	public Renderer HideOnStart;

	public Renderer HideOnDrop;

	private Vector2 velocity;
	private float rotationSpeed = 110f;

	public override void Awake() {
		base.Awake();
		if (HideOnStart) {
			HideOnStart.enabled = false;
		}
	}

	private void OnDropPart(Unit unit) {
		if (unit != null) {
			var effect = unit.GetComponent<MaterialEffect>();
			var renderer = GetComponent<Renderer>();
			effect.DetachMaterial(renderer.material);
		}

		StartPausableCoroutine(DoDrop());
	}

	private IEnumerator DoDrop() {
		if (HideOnStart) {
			HideOnStart.enabled = true;
		}
		if (HideOnDrop) {
			HideOnDrop.enabled = false;
		}

		velocity = new Vector2(UnityEngine.Random.Range(Length, .8f), UnityEngine.Random.Range(1.4f, 1.6f));
		rotationSpeed = UnityEngine.Random.Range(90f, 120f);

		var fade = GameObject.AddComponent<FadeInOut>();
		fade.FadingLength = FadeLength;
		// A delay of 0.4 s makes the 0.2 s fade end together with the 0.6 s flight.
		fade.Delay = Length - FadeLength;

		// Once unparented, the piece falls on its own instead of following the unit.
		Transform.parent = null;

		float time = 0f;
		while (time < Length) {
			velocity += new Vector2(0f, gravity) * Time.deltaTime;

			Transform.position += (Vector3)(velocity * Time.deltaTime);
			Transform.Rotate(new Vector3(0f, 0f, rotationSpeed * Time.deltaTime));

			time += Time.deltaTime;
			yield return null;
		}
	}
}
