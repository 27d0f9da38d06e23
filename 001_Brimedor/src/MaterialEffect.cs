/*
 * Drives shader properties on a unit's materials: a "_Color" tint that fades over
 * LerpColorDuration for freeze, rage, burn-out and warning pulses, and a "_Blink" value combined
 * each Update from a sine loop, a one-frame flash and a hit flash. The materials come from
 * Settings.Materials; each one still listed there is destroyed with this component.
 */
using System.Collections.Generic;
using System.Collections;

using JetBrains.Annotations;

using Brimedor;
using TrollsModel;

using UnityEngine;

public class MaterialEffect : MonoBehaviour, IAlpha
{
	/// <summary>
	/// Settings must be assigned before any material method runs, since each one reads the list
	/// through it.
	/// </summary>
	private List<Material> materials
	{
		get
		{
			return Settings.Materials;
		}
	}


	[SerializeField] UnitSettings settings;

	public UnitSettings Settings
	{
		get { return settings; }
		set { settings = value; }
	}

	bool oncePlaying;
	float onceOverbright;

	private static readonly Color FreezeColor = new Color(0.8f, 0.8f, 1.3f);
	private static readonly Color RageColor = new Color(1.2f, 0.3f, 0.3f);
	private static readonly Color BurnOutColor = new Color(1f, 0.5f, 0f, 1);
	private static readonly Color DefaultColor = Color.white;

	public void ResetValues()
	{
		SetValues(DefaultColor, 0, 0);
	}


	public void SetValues(Color color, float overbright = 0, float decolor = 0)
	{
		SetColor(color);
		SetOverbright(overbright);
		SetDecolor(decolor);
	}

	float loopTime;
	List<float> frequencies = new List<float>();

	float prevBlink;

	void Awake()
	{
		color = fromColor = toColor = DefaultColor;
		startLerpColor = -1;
	}

	bool highlightOneFrame;
	float oneFrameOverbright;

	float loopOverbright;

	bool freeze;
	bool rage;
	bool warningPulse;
	int warningPulseIndex;

	bool lerpColor;
	float startLerpColor;
	Color color;
	Color fromColor;
	Color toColor;

	const float HitDuration = 0.2f;

	const float loopMinOverbright = -0.5f;
	const float loopMaxOverbright = 1f;

	const float oneFrameMaxOverbright = 0.5f;

	const float highlightedFreq = 6f;
	const float selectedFreq = 12f;

	public const float LerpColorDuration = 1f;

	float blink;

	[UsedImplicitly]
	public void Update()
	{
		UpdateColor();
		UpdateOneFrameOverBright();
		UpdateLoopOverBright();
		UpdateOverBright();

		SetBlink(blink);

		if (warningPulse)
		{
			UpdateWarningPulse();
		}
	}

	void UpdateColor()
	{
		if (lerpColor)
		{
			if (Time.time < startLerpColor + LerpColorDuration)
			{
				SetColor(Color.Lerp(fromColor, toColor, (Time.time - startLerpColor) / LerpColorDuration));
			}
			else
			{
				lerpColor = false;
				SetColor(toColor);
			}
		}
	}

	void UpdateOverBright()
	{
		if (onceOverbright > 0 || oneFrameOverbright > 0)
		{
			// Flashes are maxed with the loop only while one is active; otherwise blink follows
			// the loop alone, which can dip to -0.5.
			blink = Mathf.Max(oneFrameOverbright, loopOverbright);
			blink = Mathf.Max(blink, onceOverbright);
		}
		else
		{
			blink = loopOverbright;
		}
	}


	void UpdateOneFrameOverBright()
	{
		if (highlightOneFrame)
		{
			// The flag is consumed here, so OnHighlightOneFrame lights the unit for just the next
			// Update; calling it every frame keeps it lit.
			highlightOneFrame = false;
			oneFrameOverbright = oneFrameMaxOverbright;
		}
		else
		{
			oneFrameOverbright = 0;
		}
	}

	void UpdateLoopOverBright()
	{
		if (frequencies.Count > 0)
		{
			float frequency = frequencies.FindMax();
			// loopTime accumulates phase as deltaTime times frequency, so a frequency change
			// alters speed without a jump.
			loopTime = loopTime + Time.deltaTime * frequency;
			// Maps sine's -1..1 onto -0.5..1; the -0.349 shift makes loopTime 0 give about -0.007,
			// so the loop starts near zero.
			loopOverbright = loopMinOverbright + (Mathf.Sin(loopTime - 0.349f) / 2 + 0.5f) * (loopMaxOverbright - loopMinOverbright);
		}
		else
		{
			loopTime = 0;
			loopOverbright = 0;
		}
	}

	void UpdateWarningPulse()
	{
		// While rage, freeze or a loop is active, the pulse pauses and the index resets, so it
		// resumes with the red half.
		if (rage || freeze || frequencies.Count != 0)
		{
			warningPulseIndex = 0;
		}
		else
		{
			if (!lerpColor)
			{
				// A new half-pulse starts only after the previous fade ends, alternating red and
				// white each LerpColorDuration.
				if (warningPulseIndex % 2 == 0)
				{
					LerpColor(RageColor);
				}
				else
				{
					LerpColor(DefaultColor);
				}

				warningPulseIndex++;
			}
		}
	}

	public void OnHighlightOneFrame()
	{
		highlightOneFrame = true;
	}

	void OnHighlighted(bool highlighted)
	{
		if (highlighted)
		{
			// frequencies acts as a multiset: Remove drops one equal entry, so each Add needs its
			// own matching Remove.
			frequencies.Add(highlightedFreq);
		}
		else
		{
			frequencies.Remove(highlightedFreq);
		}
	}

	public void OnSelected(bool selected)
	{
		if (selected)
		{
			frequencies.Add(selectedFreq);
		}
		else
		{
			frequencies.Remove(selectedFreq);
		}
	}

	void OnWarningPulse(bool pulse)
	{
		warningPulse = pulse;
		warningPulseIndex = 0;

		if (pulse)
		{
			Sound.Instance.Play("sfx_world_defeat_warning");
		}
		else
		{
			LerpColor(DefaultColor);
		}
	}

	public void AddLoopFreqency(float value)
	{
		frequencies.Add(value);
	}

	public void RemoveLoopFreqency(float value)
	{
		frequencies.Remove(value);
	}

	public void PlayOnce(float duration)
	{
		if (!oncePlaying)
		{
			StartCoroutine(DoPlayOnce(duration));
		}
	}

	public void OnHit(HitArgs args)
	{
		if (!oncePlaying)
		{
			StartCoroutine(DoPlayOnce(HitDuration));
		}
	}

	IEnumerator DoPlayOnce(float duration)
	{
		oncePlaying = true;

		float time = 0;
		while (time < duration)
		{
			// Parabola 1 - 4(t - 0.5)^2 over t = time/duration: 0 at both ends and 1 midway; with
			// duration 0.2, at 0.05 s it is 0.75.
			onceOverbright = -1 * 4 * Mathf.Pow(time / duration - 0.5f, 2) + 1;
			time += Time.deltaTime;
			yield return null;
		}

		onceOverbright = 0;

		oncePlaying = false;
	}

	public void SetDecolor(float amount)
	{
		var mats = materials;

		foreach (var mat in mats)
		{
			if (mat)
			{
				mat.SetFloat("_Decolor", amount);
			}
		}
	}


	public void SetOverbright(float value)
	{
		var mats = materials;

		// A null list or null entries are logged and skipped here; the other setters skip
		// destroyed entries but need a non-null list.
		if (mats == null)
		{
			Log.ErrorNullRef("Material", "materials", this);
			return;
		}

		for (var i = 0; i < mats.Count; i++)
		{
			var mat = mats[i];

			if (mat == null)
			{
				Log.ErrorNullRef("Material", "materials["+i+"] in "+this, this);
				continue;
			}

			mat.SetFloat("_Overbright", value);
		}
	}

	public void SetBlink(float value)
	{
		if (prevBlink == value)
			return;

		prevBlink = value;

		var mats = materials;

		foreach (var mat in mats)
		{
			if (mat)
			{
				mat.SetFloat("_Blink", value);
			}
		}
	}

	private void LerpColor(Color fromColor, Color toColor)
	{
		this.fromColor = fromColor;
		this.toColor = toColor;

		startLerpColor = Time.time;
		lerpColor = true;
	}

	private void LerpColor(Color toColor)
	{
		LerpColor(color, toColor);
	}

	public void SetColor(Color value)
	{
		var mats = materials;
		color = value;

		foreach (var mat in mats)
		{
			if (mat)
			{
				mat.SetColor("_Color", value);
			}
		}
	}

	public void OnFreezeBegin()
	{
		// Freeze outranks rage: OnRageBegin leaves the tint alone while frozen, and OnFreezeEnd
		// restores red if rage is still on.
		LerpColor(FreezeColor);

		freeze = true;
	}

	public void OnFreezeEnd()
	{
		freeze = false;

		if (rage)
		{
			LerpColor(RageColor);
		}
		else
		{
			LerpColor(DefaultColor);
		}
	}

	public void OnRageBegin()
	{
		rage = true;

		if (!freeze)
		{
			LerpColor(RageColor);
		}
	}

	public void OnRageEnd()
	{
		rage = false;

		if (!freeze)
		{
			LerpColor(DefaultColor);
		}
	}

	public void OnBurnOut()
	{
		LerpColor(BurnOutColor, Color.clear);
	}

	public void DetachMaterial(Material material)
	{
		// Removed materials are no longer touched by these setters or destroyed in OnDestroy.
		materials.Remove(material);
	}


	void OnDestroy()
	{
		var mats = materials;

		if (mats == null)
			return;

		foreach (var mat in mats)
		{
			if (mat)
			{
				PoolService.Destroy(mat);
			}
		}
	}

	public void SetAlpha(float alpha)
	{
		// Keeps the current RGB and replaces alpha at once; a running fade overwrites it on the
		// next Update.
		var color = this.color;
		color.a = alpha;
		SetColor(color);
	}

	public float Alpha
	{
		get
		{ return color.a; }
		set
		{ SetAlpha(value); }
	}

	public class Flag
	{
		public bool Value;
	}
}
