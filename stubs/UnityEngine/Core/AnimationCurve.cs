// Stand-in for Unity's engine: AnimationCurve, Keyframe, Gradient.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		[SerializeField] float m_Time;
		[SerializeField] float m_Value;
		[SerializeField] float m_InTangent;
		[SerializeField] float m_OutTangent;


		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve;
		[SerializeField] WrapMode m_PreInfinity = WrapMode.ClampForever;
		[SerializeField] WrapMode m_PostInfinity = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys) { m_Curve = keys ?? new Keyframe[0]; }
		public AnimationCurve() : this(new Keyframe[0]) { }


		public float Evaluate(float time)
		{
			int n = m_Curve.Length;
			if (n == 0) return 0f;
			if (n == 1) return m_Curve[0].value;
			float start = m_Curve[0].time, end = m_Curve[n - 1].time, span = end - start;
			if (time < start || time > end)
			{
				WrapMode mode = time < start ? m_PreInfinity : m_PostInfinity;
				if (mode == WrapMode.Loop && span > 0f) time = start + Mathf.Repeat(time - start, span);
				else if (mode == WrapMode.PingPong && span > 0f) time = start + Mathf.PingPong(time - start, span);
				else return time < start ? m_Curve[0].value : m_Curve[n - 1].value;
			}
			int i = 0;
			while (i < n - 2 && time > m_Curve[i + 1].time) i++;
			Keyframe k0 = m_Curve[i], k1 = m_Curve[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			// This is plain Hermite interpolation. Unity also honours weighted tangents, which
			// this stub's keys don't carry.
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
		}
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	public enum GradientMode { Blend = 0, Fixed = 1 }

	[Serializable]
	public class Gradient
	{
		[SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		[SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		[SerializeField] GradientMode m_Mode;

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = m_ColorKeys.Length;
			if (n > 0)
			{
				c = m_ColorKeys[n - 1].color;
				if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
				else
					for (int i = 1; i < n; i++)
						if (time <= m_ColorKeys[i].time)
						{
							GradientColorKey a = m_ColorKeys[i - 1], b = m_ColorKeys[i];
							c = m_Mode == GradientMode.Fixed ? b.color : Color.Lerp(a.color, b.color, Mathf.InverseLerp(a.time, b.time, time));
							break;
						}
			}
			float alpha = 1f;
			n = m_AlphaKeys.Length;
			if (n > 0)
			{
				alpha = m_AlphaKeys[n - 1].alpha;
				if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
				else
					for (int i = 1; i < n; i++)
						if (time <= m_AlphaKeys[i].time)
						{
							GradientAlphaKey a = m_AlphaKeys[i - 1], b = m_AlphaKeys[i];
							alpha = m_Mode == GradientMode.Fixed ? b.alpha : Mathf.Lerp(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, time));
							break;
						}
			}
			c.a = alpha;
			return c;
		}
	}
}

namespace UnityEngine.Scripting
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute { }
}
