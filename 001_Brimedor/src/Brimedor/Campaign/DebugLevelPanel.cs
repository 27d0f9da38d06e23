/*
 * Builds a list of level tiles as children of this transform, one for each level whose rule is in
 * the "Debug" group or is of Elite type, and hands each LevelEntry its level. The list is rebuilt
 * on enable, on Start, on every rules change and on every level completion. OnDisable removes the
 * listeners that OnEnable added.
 */
using Brimedor.Campaign.UI;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brimedor.Campaign
{
    public class DebugLevelPanel : MonoBehaviour
    {
        public GameObject entryPrefab;

        void OnEnable()
        {
            Rules.AddRulesChangedListener(UpdateList, true);
            Levels.LevelCompleted += OnLevelCompleted;

            UpdateList();
        }

        void OnDisable()
        {
            Rules.DeregisterRulesChangedListener(UpdateList);
            Levels.LevelCompleted -= OnLevelCompleted;
        }

        void OnLevelCompleted(string levelName)
        {
            UpdateList();
        }

        void UpdateList()
        {
            // Old tiles are destroyed first so that repeated rebuilds do not stack duplicate
            // entries.
            for (var childIndex = transform.childCount - 1; childIndex >= 0; childIndex--)
            {
                var child = transform.GetChild(childIndex);
                Destroy(child.gameObject);
            }

            // With no Levels instance the panel is left empty after clearing.
            if(!Singleton<Levels>.HasInstance()) { return; }

            foreach (var level in Levels.AllLevels())
            {
                var groupName = level.LevelRule.GroupName;
                // A level is skipped only when it is outside the Debug group and also not Elite,
                // so an Elite level from any group is still listed.
                if(groupName != "Debug" && level.LevelRule.Type != LevelType.Elite) { continue; }
                var tileObj = Instantiate(entryPrefab);
                tileObj.SetActive(true);
                tileObj.transform.SetParent(transform, false);
                var tileScript = tileObj.GetComponent<LevelEntry>();
                tileScript.Level = level;
            }
        }

        void Start()
        {
            UpdateList();
        }
    }
}
