// Stand-in for Unity's engine: the UnityEditor namespaces, with the members the game's editor-side start uses.
using System;

namespace UnityEditor
{
	public class AssetPostprocessor { }

	[AttributeUsage(AttributeTargets.Class)]
	public class InitializeOnLoadAttribute : Attribute { }

	public sealed class EditorApplication
	{
		public delegate void CallbackFunction();

		public static CallbackFunction update;
	}
}

namespace UnityEditorInternal
{
	internal static class EditorInternalNamespace { }
}
