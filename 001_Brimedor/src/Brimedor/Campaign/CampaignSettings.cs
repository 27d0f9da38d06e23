using System.Collections.Generic;
using TrollsModel.Rules;
using UnityEngine;

namespace Brimedor.Campaign
{
    /// <summary>
    /// The map of one campaign: a layout per chapter, in the order of the campaign's chapters.
    /// Showing a chapter places one level button per chapter level along its path.
    /// </summary>
    public class CampaignSettings : BehaviourExt
    {
        [SerializeField]
        private List<CampaignChapterLayout> chapters;

        public void UpdateChapter(CampaignChapterRule chapter)
        {
            CampaignController controller = Singleton<CampaignController>.Instance;
            controller.RemoveButtons();

            int index = Levels.GetCampaign(chapter).Chapters.IndexOf(chapter);
            for (int i = 0; i < chapters.Count; ++i)
            {
                chapters[i].SetActive(i == index);
            }
            if (index < 0 || index >= chapters.Count)
            {
                Log.Error("Campaign", ErrorCode.EXPECTED_INVALID_DATA, "No layout for chapter " + chapter.Name, this);
                return;
            }
            CampaignChapterLayout layout = chapters[index];

            List<Levels.Level> levels = Levels.AllLevels(Levels.GetCampaignLevelRules(chapter));
            for (int i = 0; i < levels.Count; ++i)
            {
                controller.CreateButton(levels[i], layout.Buttons);
            }
            StartCoroutine(controller.UpdateButtonPositions(levels, layout.Path));
        }
    }
}
