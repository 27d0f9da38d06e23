/*
 * Debug overlay singleton for the campaign screen. It shows a coming-soon marker for each chapter,
 * and it adds one debug button for each winrate text asset of the current campaign. Pressing a
 * button processes that asset into the campaign's current winrate. The campaign controller then
 * lays out its current rule and chapter again.
 */
using System.Collections.Generic;
using Brimedor;
using Brimedor.Campaign;
using Brimedor.Debug;
using TrollsModel.Rules;
using UnityEngine;

public class DebugCampaignOverlay : Singleton<DebugCampaignOverlay>
{
    [SerializeField]
    private GameObject comingSoon;

    [SerializeField]
    private GameObject winratePrefab;

    [SerializeField]
    private GameObject starCountPrefab;

    [SerializeField]
    private List<WinrateAsset> winrate;

    private List<GameObject> winratePrefabs = new List<GameObject>();
    private List<GameObject> starCountPrefabs = new List<GameObject>();

    public GameObject ComingSoon
    {
        get { return comingSoon; }
        set { comingSoon = value; }
    }

    public GameObject WinratePrefab
    {
        get { return winratePrefab; }
        set { winratePrefab = value; }
    }

    public GameObject StarCountPrefab
    {
        get { return starCountPrefab; }
        set { starCountPrefab = value; }
    }

    public List<WinrateAsset> Winrate
    {
        get { return winrate; }
        set { winrate = value; }
    }

    protected override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// The marker shows only when a chapter rule exists and is flagged ComingSoon; a null rule
    /// hides it.
    /// </summary>
    public void UpdateChapter(CampaignChapterRule chapterRule)
    {
        ComingSoon.SetActive(chapterRule != null && chapterRule.ComingSoon);
    }

    public void RemoveButtons()
    {
    }

    public void CreateButton(LevelButton button)
    {
    }

    /// <summary>
    /// Reads the campaign from CampaignController. With no campaign it logs a warning and adds
    /// nothing. With no Winrate entry whose CampaignId equals the campaign's AnalyticsId, it adds
    /// nothing and logs nothing.
    /// </summary>
    public void AddButtons(DebugButtonPanel debugButtonPanel)
    {
        var campaign = CampaignController.Instance.CampaignRule;
        if (campaign == null)
        {
            Log.WarnNullRef("Campaign", "CampaignRule", this);
            return;
        }

        var campaignWinRate = CollectionExtension.FindFirstOrDefault(Winrate, rate => rate.CampaignId == campaign.AnalyticsId);
        if (campaignWinRate == null)
        {
            return;
        }

        foreach (var winrateTextAsset in campaignWinRate.TextAssets)
        {
            // Asset names need at least six dash-separated parts. Parts 1, 2, 4 and 5 form the
            // label, so the name a-1-3-x-2-4 gives the label 1.3-2.4.
            string[] winrateNames = winrateTextAsset.TextAsset.name.Split('-');
            string buttonText = winrateNames[1] + "." + winrateNames[2] + "-" + winrateNames[4] + "." + winrateNames[5];

            // Copied to a local so that each button's lambda captures its own asset.
            var asset = winrateTextAsset;
            debugButtonPanel.AddButton(buttonText, () => Select(campaignWinRate, asset));
        }
    }

    /// <summary>
    /// Stores the processed asset as the entry's Current, then asks the controller to lay out its
    /// current rule and chapter again.
    /// </summary>
    private void Select(WinrateAsset campaignWinRate, WinrateTextAsset winrateTextAsset)
    {
        campaignWinRate.Current = winrateTextAsset.Process();
        CampaignController.Instance.UpdateLayout(CampaignController.Instance.CampaignRule, CampaignController.Instance.CampaignChapter);
    }
}
