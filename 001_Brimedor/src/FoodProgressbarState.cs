/*
 * Shows collected food counts in a colored, formatted label. It listens to
 * StageStats.CollectedMojoChanged. Both that event and a layout refresh rebuild the label, but
 * only while the bar's content is active.
 */
using System;

using UnityEngine;

[Serializable]
public class FoodProgressbarState : ProgressbarState
{
    [SerializeField] private ObjectFormatLabel foodLabel;
    [SerializeField] private Color firstFoodColor = Color.white;
    [SerializeField] private Color secondFoodColor = Color.blue;
    [SerializeField] private Color completedColor = Color.green;

    public override void Start()
    {
        base.Start();
        StageStats.CollectedMojoChanged += OnMojoChanged;
    }

    /// <summary>
    /// Left empty because the label changes only through the event and the layout refresh.
    /// </summary>
    public override void PausableUpdate()
    {
    }

    private void OnMojoChanged(int collectedMojo)
    {
        // A destroyed label means the owning bar is gone; stop listening.
        if (foodLabel == null)
        {
            StageStats.CollectedMojoChanged -= OnMojoChanged;
            return;
        }

        if (IsContentActive)
        {
            int first = 0;
            int second = 0;

            // Argument order for the label: color, first count, color, second count.
            object[] objs = { firstFoodColor.ToNGUIHex(), first, secondFoodColor.ToNGUIHex(), second };
            // Equal counts switch both colors to completedColor.
            if (first == second)
            {
                string completed = completedColor.ToNGUIHex();
                objs[0] = completed;
                objs[2] = completed;
            }

            foodLabel.Value = objs;
            foodLabel.UpdateLayout();
        }
    }

    protected override void UpdateLayout()
    {
        OnMojoChanged(Singleton<StageStats>.Instance.CollectedMojo);
    }
}
