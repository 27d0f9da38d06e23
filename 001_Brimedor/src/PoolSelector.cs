/*
 * Draws a debug button in the right-hand 200 pixels of the screen for the current pre-spawned
 * pool. Pressing it sets the pool service's LoadNext flag.
 */
using UnityEngine;

public class PoolSelector : Singleton<PoolSelector>
{
    private bool isStarted;
    private Vector2 scroll;

    public System.Collections.IEnumerator Start()
    {
        // Polls once per frame until the pool service exists, and OnGUI draws nothing before then.
        while (!PoolService.HasInstance())
        {
            yield return null;
        }

        this.isStarted = true;
    }

	public void OnGUI()
	{
        if (this.isStarted)
        {
            GUILayout.BeginArea(new Rect(Screen.width - 200, 0, 200, Screen.height));
            this.scroll = GUILayout.BeginScrollView(this.scroll, false, true);

            GUILayout.BeginVertical();
            this.DrawPoolCount(PoolService.Instance.CurrentPreSpawned);
            GUILayout.EndVertical();

            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }
	}

    private void DrawPoolCount(PoolCount poolCount)
    {
        if (GUILayout.Button("Load " + poolCount.Prefab.name, GUILayout.Height(50)))
        {
            PoolService.Instance.LoadNext = true;
        }
    }
}
