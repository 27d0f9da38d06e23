using System.Collections;
using Brimedor;

/// <summary>
/// Ends a surrendered level: raises the end events, then shows the defeat panel.
/// </summary>
public class LevelSurrender : Singleton<LevelSurrender> {
	public IEnumerator Do(bool skipPanel) {
		Stage.NotifyLevelGameplayEnded(LevelEndType.Surrender);
		Stage.NotifyLevelEnded(LevelEndType.Surrender);
		if (!skipPanel) {
			yield return SceneService.LoadDefeatPanel(this);
		}
	}
}
