using System.Collections;
using Brimedor;

/// <summary>
/// Ends a lost level: raises the end events, then shows the defeat panel.
/// </summary>
public class LevelDefeat : Singleton<LevelDefeat> {
	public IEnumerator Do(bool skipPanel) {
		Stage.NotifyLevelGameplayEnded(LevelEndType.Defeat);
		Stage.NotifyLevelEnded(LevelEndType.Defeat);
		if (!skipPanel) {
			yield return SceneService.LoadDefeatPanel(this);
		}
	}
}
