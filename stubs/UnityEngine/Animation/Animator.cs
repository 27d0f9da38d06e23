// Stand-in for Unity's engine: Animator (keeps its parameters and the state it is in) and AnimatorStateInfo.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	// Without a controller the states are named by the animator's use: a state entered by Play, a bool
	// parameter that is true, or else the default state, which answers to any name that is not a parameter.
	public struct AnimatorStateInfo
	{
		readonly int m_Played;
		readonly HashSet<int> m_TrueBools, m_Parameters;

		internal AnimatorStateInfo(int played, HashSet<int> trueBools, HashSet<int> parameters)
		{
			m_Played = played;
			m_TrueBools = trueBools;
			m_Parameters = parameters;
		}

		public float length { get { return 0f; } }

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			if (m_Played != 0 || m_TrueBools == null)
				return hash == m_Played;
			return m_TrueBools.Contains(hash) || (m_TrueBools.Count == 0 && !m_Parameters.Contains(hash));
		}
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		static readonly object s_Trigger = new object();
		readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		int m_Played;

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

		// FNV-1a of the name: the same name always gives the same id.
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (char c in name) hash = (hash ^ c) * 16777619;
			return (int)hash;
		}

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { m_Parameters[id] = value; m_Played = 0; }
		public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
		public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
		public void SetTrigger(string name) { m_Parameters[StringToHash(name)] = s_Trigger; }
		public void Play(string stateName) { m_Played = StringToHash(stateName); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var trueBools = new HashSet<int>();
			foreach (var p in m_Parameters)
				if (p.Value is bool b && b)
					trueBools.Add(p.Key);
			return new AnimatorStateInfo(m_Played, trueBools, new HashSet<int>(m_Parameters.Keys));
		}
	}
}
