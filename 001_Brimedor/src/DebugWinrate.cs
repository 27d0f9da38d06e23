/*
 * Shows a stage's win, defeat and surrender rates as stacked bars and, while hovered, as a block
 * of text. The result is kept so the hover handler can redraw it. Each frame, the visible block
 * follows the Winrates debug setting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DebugWinrate : BehaviourExt, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private GameObject content;
    [SerializeField] private GameObject hoverContent;

    [SerializeField] private Image win;
    [SerializeField] private Image surrender;

    [SerializeField] private Text text;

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

    public GameObject HoverContent
    {
        get
        {
            return this.hoverContent;
        }
        set
        {
            this.hoverContent = value;
        }
    }

    public Image Win
    {
        get
        {
            return this.win;
        }
        set
        {
            this.win = value;
        }
    }

    public Image Surrender
    {
        get
        {
            return this.surrender;
        }
        set
        {
            this.surrender = value;
        }
    }

    public Text Text
    {
        get
        {
            return this.text;
        }
        set
        {
            this.text = value;
        }
    }

    public StageResult StageResult { get; set; }

    public void UpdateLayout(StageResult result)
    {
        this.StageResult = result;
        this.UpdateLayout();
    }

    private void UpdateLayout()
    {
        // Nothing is drawn until a result has been given.
        if (this.StageResult == null)
        {
            return;
        }

        float total = this.StageResult.Total;
        float win = this.StageResult.Victory / total;
        this.win.fillAmount = win;
        float defeatFill = this.StageResult.Defeat / total;

        float surrenderFill = this.StageResult.Surrender / total;
        // The surrender bar starts at the win fill, so the two read as one stacked bar. Example:
        // 200 plays, 120 wins and 20 surrenders give fills of 0.6 and 0.7.
        this.surrender.fillAmount = this.win.fillAmount + surrenderFill;

        if (DebugSettings.Instance.StarCounts)
        {
            // Star lines are shares of victories, not of all plays. P2 prints each ratio as a
            // percentage with two decimals, and the last line is the play count.
            this.Text.text = string.Format("1: {3:P2}\n2: {4:P2}\n3: {5:P2}\nW: {0:P2}\nD: {1:P2}\nS: {2:P2}\n{6:F0}", win, defeatFill, surrenderFill, this.StageResult.Stars1 / (float)this.StageResult.Victory, this.StageResult.Stars2 / (float)this.StageResult.Victory, this.StageResult.Stars3 / (float)this.StageResult.Victory, total);
        }
        else
        {
            this.Text.text = string.Format("W: {0:P2}\nD: {1:P2}\nS: {2:P2}\n{3:F0}", win, defeatFill, surrenderFill, total);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Redrawn on entry, so the text follows the StarCounts setting at hover time.
        this.UpdateLayout();
        this.HoverContent.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.HoverContent.SetActive(false);
    }

    public void Update()
    {
        this.Content.SetActive(DebugSettings.Instance.Winrates);
    }
}
