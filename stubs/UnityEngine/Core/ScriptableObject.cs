// Stand-in for Unity's engine: ScriptableObject.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		/// <summary>
		/// No warning on new, unlike Unity.
		/// </summary>
		public ScriptableObject() { Engine.s_ScriptableObjects.Add(new WeakReference<ScriptableObject>(this)); }


		internal static void Awake(ScriptableObject so)
		{
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
		}
	}
}
