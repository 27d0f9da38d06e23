// Stand-in for Unity's engine: ScriptableObject.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject() { Engine.s_ScriptableObjects.Add(new WeakReference<ScriptableObject>(this)); }

		public static ScriptableObject CreateInstance(string className)
		{
			Type t = Engine.FindType(className);
			return t != null ? CreateInstance(t) : null;
		}
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Awake(so);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		internal static void Awake(ScriptableObject so)
		{
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
		}
	}
}
