/*
 * Debug village panel whose callbacks write start settings and delay values into shared debug
 * state and open a league group page in the browser.
 */
using Facebook.Unity;
using TrollsModel.Rules;

namespace Brimedor.Debug
{
    public class DebugVillagePanel : AbstractDebugComponentPanel<DebugVillagePanel>
    {
        public void OnDisable()
        {
            // Clears the Initialized flag and the built items when the panel is disabled.
            Initialized = false;
            DestroyItems();
        }

        protected override void CreateComponents()
        {
        }

        private void UpgradeNameCallback(int arg0)
        {
            // The name list is rebuilt on each call, and the index assumes the dropdown lists the
            // current upgrades in this same order.
            var upgradeNames = Upgrades.CurrentUpgrades.CreateList(u => u.UpgradeName);
            Singleton<DebugSettings>.Instance.StartUpgradeName = upgradeNames[arg0];
        }

        private void PushTypeCallback(int arg0)
        {
            var pushType = (TrollsModel.Push.PushType)arg0;
            Singleton<DebugSettings>.Instance.StartPushType = pushType;
        }

        private void OnServerDelay(string arg0)
        {
            // On unparsable text TryParse writes 0, so invalid input resets the delay.
            float.TryParse(arg0, out RestTools.DebugDelay);
        }

        private void OnSceneDelay(string arg0)
        {
            float.TryParse(arg0, out SceneService.DebugDelay);
        }

        private static void ViewLeagueGroup()
        {
            var leagueGroupId = Singleton<League>.Instance.Group._id;
            // Opens the league group page on the REST base address in the system browser.
            UnityEngine.Application.OpenURL(RestTools.BaseUrl + "ViewLeagueGroup?LeagueGroupId=" + leagueGroupId);
        }
    }
}
