// Stand-in for Unity's engine: the Android JNI bridge, which has no Java side here and does nothing.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
