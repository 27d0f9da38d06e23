// Stand-in for Prime31's P31Prefs: clears the stored preferences (UnityEngine.PlayerPrefs).
using UnityEngine;

public static class P31Prefs
{
	public static void removeAll()
	{
		PlayerPrefs.DeleteAll();
	}
}
