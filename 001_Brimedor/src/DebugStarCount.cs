/*
 * Draws debug bars for a stage result: the win rate and, stacked inside it, the parts for
 * three-star and two-star results. The block is shown only while the StarCounts setting is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugStarCount : BehaviourExt
{
    [SerializeField]
    private GameObject content;

    [SerializeField]
    private Image stars1;

    [SerializeField]
    private Image stars2;

    [SerializeField]
    private Image stars3;

    public GameObject Content
    {
        get
        {
            return this.content;
        }
        set
        {
            this.content = value;
        }
    }

    public Image Stars1
    {
        get
        {
            return this.stars1;
        }
        set
        {
            this.stars1 = value;
        }
    }

    public Image Stars2
    {
        get
        {
            return this.stars2;
        }
        set
        {
            this.stars2 = value;
        }
    }

    public Image Stars3
    {
        get
        {
            return this.stars3;
        }
        set
        {
            this.stars3 = value;
        }
    }

    public void UpdateLayout(StageResult result)
    {
        float totalStars = result.TotalStars;
        float total = result.Total;

        // Example: Total 100, Victory 80, TotalStars 40, Stars3 10 and Stars2 20 give fills of
        // 0.8, 0.2 and 0.2 + 0.4 = 0.6.
        float win = result.Victory / total;

        this.stars1.fillAmount = win;

        float threeStar = result.Stars3 / totalStars;
        this.stars3.fillAmount = threeStar * win;

        float twoStarFill = result.Stars2 / totalStars;
        this.stars2.fillAmount = this.stars3.fillAmount + (twoStarFill * win);
    }

    public void Update()
    {
        this.Content.SetActive(DebugSettings.Instance.StarCounts);
    }
}
