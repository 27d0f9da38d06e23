// Stand-in for Unity's engine: legacy Animation, AnimationState and AnimationClip (plain holders of their state).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference exists) { return exists != null; }
	}

	public class AnimationClip : Object
	{
		[SerializeField] float m_Length;
		[SerializeField] WrapMode m_WrapMode;

		public float length { get { return m_Length; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
	}

	public sealed class AnimationState : TrackedReference
	{
		internal AnimationState(AnimationClip clip, WrapMode wrapMode)
		{
			this.clip = clip;
			this.wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode;
		}

		public AnimationClip clip { get; private set; }
		public string name { get { return clip.name; } }
		public float length { get { return clip.length; } }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
	}

	// One state per clip; time is driven by whoever plays it.
	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		[SerializeField] WrapMode m_WrapMode;
		List<AnimationState> m_States;

		List<AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new List<AnimationState>();
					foreach (var clip in m_Animations)
						if (clip != null)
							m_States.Add(new AnimationState(clip, m_WrapMode));
				}
				return m_States;
			}
		}

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }

		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

		// Starts the named state (from its beginning unless it is playing) and stops the others on its layer.
		public bool Play(string animation)
		{
			var state = this[animation];
			if (state == null)
				return false;
			foreach (var other in States)
				if (other != state && other.layer == state.layer)
					other.enabled = false;
			if (!state.enabled)
				state.time = 0f;
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		// Nothing is blended here, so a cross-fade is a play.
		public void CrossFade(string animation) { Play(animation); }
	}
}
