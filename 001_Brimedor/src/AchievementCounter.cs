/*
 * Writes "collected/total" achievement level counts into a Text label, refreshed at Start and on
 * every enable.
 */
using UnityEngine;

using UnityEngine.UI;

public class AchievementCounter : MonoBehaviour
{
	public Text label;

	void Start()
	{
		UpdateLayout();
	}

	void OnEnable()
	{
		UpdateLayout();
	}

	void UpdateLayout()
	{
		label.text = Achievements.CollectedAchievementLevelCount + "/" + Achievements.TotalAchievementLevelCount;
	}
}
