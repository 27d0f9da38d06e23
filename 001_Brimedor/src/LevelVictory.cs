using System.Collections;
using Brimedor;

/// <summary>
/// Ends a won level: raises the end events, then shows the victory panel.
/// </summary>
public class LevelVictory : Singleton<LevelVictory> {
	public IEnumerator Do(int stars, int trollsLost, bool skipPanel) {
		Stage.NotifyLevelGameplayEnded(LevelEndType.Victory);
		Stage.NotifyLevelEnded(LevelEndType.Victory);
		if (!skipPanel) {
			yield return SceneService.LoadVictoryPanel(this, stars, trollsLost);
		}
	}
}
