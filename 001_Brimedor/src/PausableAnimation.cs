/*
 * Drives a legacy Animation component by hand. At Awake each AnimationState is wrapped in an
 * Action, and Unity's own speed for it is set to zero. Each pausable update then blends weights
 * and advances state time itself. Non-idle actions fade up while they are current or the
 * one-update step, and fade down otherwise; whatever weight is left goes to Idle and ReadyIdle,
 * split by a ready fade. Play, Step and Stop only choose which action is current, and
 * AdvanceAnimations clears current once a clamped clip runs past its length.
 */
using System.Collections.Generic;
using System.Linq;
using TrollsModel.Rules;
using UnityEngine;

public class PausableAnimation : PausableBehaviour
{
	[System.Serializable]
	public class NamedClip
	{
		public string Name;
		public AnimationClip Clip;
	}

	/// <summary>
	/// Wraps one AnimationState with its own speed and weight. Speed is applied through
	/// AdvanceAnimations, not through the state's own speed.
	/// </summary>
	public class Action
	{
		public AnimationState State;

		public float StateLength;

		private float speed;

		public Ability Ability;

		public bool Forever;

		private float stateWeight;

		private float stateLength;

		/// <summary>
		/// Mirrors the value into the wrapped state's weight when a state is set.
		/// </summary>
		public float StateWeight
		{
			get
			{
				return stateWeight;
			}
			set
			{
				stateWeight = value;
				if (State != null)
				{
					State.weight = value;
				}
			}
		}

		/// <summary>
		/// NaN or infinite speeds are logged against the ability and replaced with 0, which freezes
		/// the clip.
		/// </summary>
		public float Speed
		{
			get
			{
				return speed;
			}
			set
			{
				speed = value;
				if (float.IsNaN(speed))
				{
					Log.Error("Anim", ErrorCode.InvalidAnimationSpeed, "Animation speed is NaN, setting to 0.", Ability);
					speed = 0f;
				}
				if (float.IsInfinity(speed))
				{
					Log.Error("Anim", ErrorCode.InvalidAnimationSpeed, "Animation speed is Infinity, setting to 0.", Ability);
					speed = 0f;
				}
			}
		}
	}

	[SerializeField]
	private Animation animationComponent;

	public AnimationClip CelebrateClip;

	public AnimationClip Idle;

	public AnimationClip ReadyIdle;

	public AnimationClip SpawnClip;

	public bool FreezeIdle;

	public int FreezeIdleFrame;

	public bool DisableIdleRandom;

	public float FadeLength;

	[SerializeField]
	[TwoColumnList("Name", "Clip")]
	private List<NamedClip> namedClips;

	private List<Action> actions;

	private Action current;

	private Action step;

	private float readyFade;

	private readonly List<AnimationClip> previewAnimations = new List<AnimationClip>();

	/// <summary>
	/// True when no active ability is on cooldown, the unit is not stunned and it is not in
	/// preview. This decides whether the idle blend moves toward ReadyIdle.
	/// </summary>
	private bool Ready
	{
		get
		{
			return !ActiveAbilityOnCooldown && !Stunned && !Preview;
		}
	}

	/// <summary>
	/// Falls back to 0.1 seconds when FadeLength is zero, negative or NaN, so fade steps never
	/// divide by zero.
	/// </summary>
	private float fadeLength
	{
		get
		{
			return (!(FadeLength > 0f)) ? 0.1f : FadeLength;
		}
	}

	public Animation Animation
	{
		get
		{
			return animationComponent;
		}
		set
		{
			animationComponent = value;
		}
	}

	/// <summary>
	/// Wraps the current state's time to 0..1, so 2.3 gives 0.3. Returns -1 when nothing is
	/// current.
	/// </summary>
	public float CurrentNormalizedTime
	{
		get
		{
			return (current == null) ? (-1f) : Mathf.Repeat(current.State.normalizedTime, 1f);
		}
	}

	public float StepNormalizedTime
	{
		get
		{
			return (step == null) ? (-1f) : Mathf.Repeat(step.State.normalizedTime, 1f);
		}
	}

	public List<NamedClip> NamedClips
	{
		get
		{
			return namedClips;
		}
	}

	/// <summary>
	/// Returns the clip of the entry found by name, or null when none is found.
	/// </summary>
	public AnimationClip GetClip(string clipName)
	{
		NamedClip namedClip = NamedClips.FindFirstOrDefault((NamedClip entry) => entry.Name == clipName);
		return (namedClip == null) ? null : namedClip.Clip;
	}

	public bool Preview { get; set; }

	public bool ActiveAbilityOnCooldown { get; set; }

	public bool Stunned { get; set; }

	public override void Awake()
	{
		base.Awake();
		InitializeActions();
		current = null;
	}

	private void InitializeActions()
	{
		actions = new List<Action>();
		foreach (AnimationState state in Animation)
		{
			Action action = new Action();
			action.State = state;
			action.StateLength = state.length;
			action.StateWeight = state.weight;
			// Stops Unity's own playback; state time moves only in AdvanceAnimations.
			action.State.speed = 0f;
			// Non-looping clips hold their last frame instead of ending, so a finished clip keeps
			// its pose while its weight fades.
			if (action.State.wrapMode != WrapMode.Loop)
			{
				action.State.wrapMode = WrapMode.ClampForever;
			}
			actions.Add(action);
			// Idle, ready-idle and every named clip either freeze at a frame (frame/30, so 15
			// gives 0.5 s) or start at a random or zero phase at speed 1. Other clips keep Speed 0
			// until Play sets it.
			if (action.State.clip == Idle || action.State.clip == ReadyIdle || NamedClips.Any((NamedClip entry) => entry.Clip == action.State.clip))
			{
				if (FreezeIdle)
				{
					action.State.time = (float)FreezeIdleFrame / 30f;
					action.Speed = 0f;
				}
				else
				{
					action.State.normalizedTime = ((!DisableIdleRandom) ? UnityEngine.Random.value : 0f);
					action.Speed = 1f;
				}
			}
			// Idle starts fully weighted and enabled so the unit has a pose before the first
			// update.
			if (action.State.clip == Idle)
			{
				action.StateWeight = 1f;
				action.State.enabled = true;
			}
		}
	}

	protected override void PausableUpdate()
	{
		UpdateWeights();
		AdvanceAnimations();
	}

	private void UpdateWeights()
	{
		float usedWeight = 0f;
		for (int i = 0; i < actions.Count; i++)
		{
			Action action = actions[i];
			if (action.State.clip != Idle && action.State.clip != ReadyIdle)
			{
				// Current and step fade in, the rest fade out, by deltaTime/fadeLength per update.
				// Example: fadeLength 0.1 and deltaTime 0.02 change the weight by 0.2, so a full
				// fade takes five updates.
				float fadeDirection = ((action != current && action != step) ? (-1f) : 1f);
				// Step counts for a single update: it gets one fade-in increment and is then
				// cleared.
				if (action == step)
				{
					step = null;
				}
				action.StateWeight = Mathf.Clamp01(action.StateWeight + fadeDirection * base.deltaTime / fadeLength);
				usedWeight += action.StateWeight;
			}
		}
		// Idle clips share what the other clips leave, so one action at 0.7 leaves 0.3.
		float idleShare = Mathf.Clamp01(1f - usedWeight);
		Action idleAction = FindAction(Idle);
		// When the plain idle has faded fully out and the unit is ready, ReadyIdle takes over at
		// once instead of fading in.
		if (ReadyIdle && idleAction != null)
		{
			if (Mathf.Approximately(idleAction.StateWeight, 0f) && Ready)
			{
				readyFade = 1f;
			}
			else
			{
				readyFade = Mathf.Clamp01(readyFade + ((!Ready) ? (-1f) : 1f) * base.deltaTime / fadeLength);
			}
		}
		// Example: a share of 0.3 with readyFade 0.5 gives each idle 0.15.
		float idleWeight = idleShare * (1f - readyFade);
		float readyIdleWeight = idleShare * readyFade;
		if ((bool)Idle)
		{
			if (idleAction != null)
			{
				idleAction.StateWeight = idleWeight;
			}
		}
		if ((bool)ReadyIdle)
		{
			Action readyIdleAction = FindAction(ReadyIdle);
			if (readyIdleAction != null)
			{
				readyIdleAction.StateWeight = readyIdleWeight;
			}
		}
	}

	private void AdvanceAnimations()
	{
		for (int i = 0; i < actions.Count; i++)
		{
			Action action = actions[i];
			// States at zero weight are disabled and their time is not advanced.
			if (action.StateWeight > 0f)
			{
				action.State.enabled = true;
				action.State.time += action.Speed * base.deltaTime;
				// Clears current only for a clamped, non-forever clip that has passed its length
				// and whose ability, if any, is continuous or has finished casting. Looping or
				// forever clips stay current until Play or Stop.
				if (action.State.wrapMode != WrapMode.Loop && !action.Forever && action.State.time > action.StateLength && current != null && current == action && (current.Ability == null || current.Ability.Continuous || current.Ability.FinishedCast))
				{
					current = null;
				}
			}
			else
			{
				action.State.enabled = false;
			}
		}
	}

	public Action FindAction(AnimationClip clip)
	{
		// Called before Awake has built the list, this logs an error and returns null.
		if (actions == null)
		{
			Log.ErrorNullRef("Anim", "actions", this);
			return null;
		}
		for (int i = 0; i < actions.Count; i++)
		{
			Action action = actions[i];
			if (action.State.clip == clip)
			{
				return action;
			}
		}
		return null;
	}

	public Action Play(string clip, float speed = 1f, bool forever = false, float normalizedTime = 0f)
	{
		return Play(GetClip(clip), speed, forever, normalizedTime);
	}

	public Action Play(AnimationClip clip, float speed = 1f, bool forever = false, float normalizedTime = 0f)
	{
		// An unknown clip makes current null, so the previous clip fades out as if Stop were
		// called.
		current = FindAction(clip);
		if (current != null)
		{
			current.State.normalizedTime = normalizedTime;
			current.Speed = speed;
			current.Forever = forever;
		}
		return current;
	}

	public void Stop()
	{
		current = null;
	}

	public bool IsPlaying(AnimationClip clip)
	{
		return current != null && current.State.clip == clip;
	}

	public bool IsPlaying()
	{
		return current != null;
	}

	public Action Step(AnimationClip clip, float speed)
	{
		Action action = FindAction(clip);
		// Stepping the clip that is already current leaves step unchanged, and that pending step
		// is what gets returned.
		if (action != current)
		{
			step = action;
		}
		return step;
	}

	public Action Step(AnimationClip clip)
	{
		return Step(clip, 1f);
	}

	/// <summary>
	/// Empty names leave Idle and ReadyIdle unchanged but clear SpawnClip. Preview names that find
	/// no clip are logged and skipped, so later clips move to lower indexes.
	/// </summary>
	public void UpdateAnimations(UnitAnimationRule animations)
	{
		string idle = animations.Idle;
		if (!string.IsNullOrEmpty(idle))
		{
			Idle = GetClip(idle);
		}
		string readyIdle = animations.ReadyIdle;
		if (!string.IsNullOrEmpty(readyIdle))
		{
			ReadyIdle = GetClip(readyIdle);
		}
		string spawn = animations.Spawn;
		if (!string.IsNullOrEmpty(spawn))
		{
			SpawnClip = GetClip(spawn);
		}
		else
		{
			SpawnClip = null;
		}
		previewAnimations.Clear();
		if (animations.PreviewAnimations != null)
		{
			for (int i = 0; i < animations.PreviewAnimations.Count; i++)
			{
				string clipName = animations.PreviewAnimations[i];
				AnimationClip clip = GetClip(clipName);
				if (clip != null)
				{
					previewAnimations.Add(clip);
				}
				else
				{
					Log.WarnNullRef("Unit", "PreviewAnimation[" + i + "]", this);
				}
			}
		}
	}

	public Action PlayPreviewAnimation(int index = 0, float speed = 1f, bool forever = false, float normalizedTime = 0f)
	{
		if (previewAnimations.Count > 0)
		{
			// Wraps the index around the list, negatives included: with 3 clips, index 4 gives 1
			// and -1 gives 2.
			index = Mathf.FloorToInt(Mathf.Repeat(index, previewAnimations.Count));
			AnimationClip animationClip = previewAnimations[index];
			if (animationClip != null)
			{
				return Play(animationClip, speed, forever, normalizedTime);
			}
		}
		// With no preview clips, returns whatever is current without changing it.
		return current;
	}
}
