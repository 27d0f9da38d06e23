/*
 * Fades the colour of every child renderer through one gradient. Awake gathers per-renderer
 * material copies and sprite renderers, and Start or Initialize begins the fade-in, which moves
 * along the gradient from 0 to 0.5. Idle holds 0.5, and Stop begins the fade-out from 0.5 to 1,
 * after which IsAlive turns false. Timing runs in PausableUpdate on Time.deltaTime.
 */
using System.Collections.Generic;
using System.Linq;
using Brimedor;
using UnityEngine;

public class VisualEffectMesh : PausableBehaviour
{
	private enum FadeState
	{
		FadeIn,
		Idle,
		FadeOut,
		Finished
	}

	[SerializeField]
	private string colorProperty = "_Color";
	[SerializeField]
	private float fadeInTime;
	[SerializeField]
	private float fadeOutTime;
	[SerializeField]
	private float lifetime;
	[SerializeField]
	private bool useLifetime;
	[SerializeField]
	private Gradient fadeInOut;

	private List<Material> materials;
	private List<SpriteRenderer> sprites;

	private bool hasLifetime;
	private FadeState fadeState;
	private float stateTimeLeft;
	private float totalStateTime;

	public bool IsAlive { get; private set; }

	private void Start()
	{
		Initialize();
	}

	public void Initialize()
	{
		IsAlive = true;

		SetFadeAmount(0);

		fadeState = FadeState.FadeIn;
		SetStateTimeLeft(fadeInTime);
	}

	private void SetStateTimeLeft(float totalTime)
	{
		totalStateTime = totalTime;
		stateTimeLeft = totalTime;
	}

	private void SetFadeAmount(float delta)
	{
		Color c = fadeInOut.Evaluate(delta);

		if(materials != null)
		{
			for (int i = 0; i < materials.Count; i++)
			{
				materials[i].SetColor(colorProperty, c);
			}
		}

		if(sprites != null)
		{
			for (int i = 0; i < sprites.Count; i++)
			{
				SpriteRenderer sr = sprites[i];
				sr.color = c;
			}
		}
	}

	public override void Awake()
	{
		base.Awake();

		FindMaterials();
		FindSprites();
	}

	private void FindSprites()
	{
		sprites = GetComponentsInChildren<SpriteRenderer>().ToList();
	}

	private void FindMaterials()
	{
		materials = new List<Material>();

		Renderer[] renderers = GetComponentsInChildren<Renderer>();

		for (int iRenderer = 0; iRenderer < renderers.Length; iRenderer++)
		{
			Renderer r = renderers[iRenderer];

			if(!r)
			{
				Log.ErrorNullRef("VisualEffect", "renderers[" + iRenderer + "]", this);
				continue;
			}

			// Sprite renderers are coloured through the sprites list's color, so their materials
			// are not collected here.
			if(r is SpriteRenderer)
				continue;

			Material sharedMaterial = r.sharedMaterial;
			if(!sharedMaterial)
				continue;

			if(!sharedMaterial.HasProperty(colorProperty))
			{
				Log.Error("VisualEffect", ErrorCode.None, "Material for " + r.name + " doesn't have property: " + colorProperty, this);
				continue;
			}

			// query material to instantiate new material instance
			Material material = r.material;

			if(!material)
			{
				Log.ErrorNullRef("VisualEffect", "material", r);
				continue;
			}

			materials.Add(material);
		}
	}

	protected override void PausableUpdate()
	{
		if(!IsAlive)
			return;

		stateTimeLeft -= Time.deltaTime;

		switch (fadeState)
		{
		case FadeState.FadeIn:

			// A zero fadeInTime ends the fade-in on the first update without dividing by the zero
			// total.
			if(stateTimeLeft <= 0)
			{
				SetFadeAmount(0.5f);

				SetStateTimeLeft(lifetime);

				fadeState = FadeState.Idle;
			}
			else
			{
				// Example: fadeInTime 2 with 0.5 s left gives (1 - 0.25) * 0.5 = 0.375 on the
				// gradient.
				SetFadeAmount((1 - stateTimeLeft / totalStateTime) * 0.5f);
			}

			break;

		case FadeState.Idle:
			// Without useLifetime the mesh stays idle until Stop is called from outside.
			if(useLifetime && stateTimeLeft <= 0)
			{
				Stop();
			}
			break;

		case FadeState.FadeOut:
			if(stateTimeLeft <= 0)
			{
				SetFadeAmount(1);

				IsAlive = false;
			}
			else
			{
				// Example: fadeOutTime 1 with 0.25 s left gives (2 - 0.25) * 0.5 = 0.875.
				SetFadeAmount((2 - stateTimeLeft / totalStateTime) * 0.5f);
			}
			break;
		}
	}

	public void Stop()
	{
		// Can be called in any state; the fade-out always starts at gradient 0.5, whatever point
		// the fade-in had reached.
		fadeState = FadeState.FadeOut;
		SetStateTimeLeft(fadeOutTime);
	}
}
