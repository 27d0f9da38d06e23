/*
 * Wraps a Java class for calling its static methods, with or without a return value.
 */
using UnityEngine;

namespace Facebook.Unity.Mobile.Android
{
	internal interface IAndroidJavaClass
	{
		T CallStatic<T>(string methodName);

		void CallStatic(string methodName, params object[] args);
	}
}
