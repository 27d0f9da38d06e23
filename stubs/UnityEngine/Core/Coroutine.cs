// Stand-in for Unity's engine: coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_Until = -1f;
		readonly float m_WaitTime;
		public WaitForSecondsRealtime(float time) { m_WaitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + m_WaitTime;
				bool wait = Time.realtimeSinceStartup < m_Until;
				if (!wait) m_Until = -1f;
				return wait;
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		readonly Action m_Action;
		bool m_IsDone;

		public bool isDone { get { return m_IsDone; } }
		/// <summary>
		/// Jumps from 0 straight to 1; Unity's progress can report values in between while an
		/// operation loads.
		/// </summary>
		public float progress { get { return m_IsDone ? 1f : 0f; } }

		// Completes at the start of the next frame.
		internal AsyncOperation(Action action) { m_Action = action; Engine.s_Ops.Add(this); }

		internal void Tick()
		{
			Engine.s_Ops.Remove(this);
			m_Action?.Invoke();
			m_IsDone = true;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		internal ResourceRequest(Action action) : base(action) { }
		public Object asset { get { return m_Asset; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Wait;
		double m_Until;
		int m_MinFrame;
		bool m_EndOfFrame;

		Coroutine() { }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			c.m_Stack.Push(routine);
			owner.m_Coroutines.Add(c);
			Engine.s_Coroutines.Add(c);
			c.Step();
			return c;
		}

		internal void Stop()
		{
			if (m_Done) return;
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
			Engine.s_Coroutines.Remove(this);
		}

		bool Ready
		{
			get
			{
				if (m_EndOfFrame) return false;
				if (m_Wait is Coroutine c) return c.m_Done;
				if (m_Wait is AsyncOperation op) return op.isDone;
				if (m_Wait is WaitForSeconds) return Time.timeAsDouble >= m_Until && Time.frameCount >= m_MinFrame;
				return Time.frameCount >= m_MinFrame;
			}
		}

		internal static void RunPass(bool endOfFrame)
		{
			foreach (Coroutine c in Engine.s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (endOfFrame ? c.m_EndOfFrame : c.Ready) c.Step();
			}
		}

		void Step()
		{
			m_Wait = null;
			m_EndOfFrame = false;
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex, m_Owner); Stop(); return; }
				if (m_Done) return;
				if (!moved)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator e) { m_Stack.Push(e); continue; }
				if (y is Coroutine c && c.m_Done) continue;
				m_Wait = y;
				m_MinFrame = Time.frameCount + 1;
				if (y is WaitForSeconds w) m_Until = Time.timeAsDouble + w.m_Seconds;
				else if (y is WaitForEndOfFrame) m_EndOfFrame = true;
				return;
			}
		}
	}
}
