// Stand-in for Unity's engine: UnityEngine.Events (UnityAction, UnityEvent).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> m_Calls = new List<Delegate>();

		protected void Add(Delegate call) { if (call != null) m_Calls.Add(call); }
		/// <summary>
		/// Removes only the first matching listener in this stub. Unity removes every runtime
		/// listener with the same target and method.
		/// </summary>
		protected void Remove(Delegate call) { m_Calls.Remove(call); }
		public void RemoveAllListeners() { m_Calls.Clear(); }
		protected Delegate[] Calls() { return m_Calls.ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (var c in Calls()) ((UnityAction)c)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { foreach (var c in Calls()) ((UnityAction<T0>)c)(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (var c in Calls()) ((UnityAction<T0, T1>)c)(arg0, arg1); }
	}
}
