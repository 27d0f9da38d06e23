// Stand-in for Unity's engine: the UnityEditor namespaces, which the game's CSV import files only import.
namespace UnityEditor
{
	internal static class EditorNamespace { }
}

namespace UnityEditorInternal
{
	internal static class EditorInternalNamespace { }
}
