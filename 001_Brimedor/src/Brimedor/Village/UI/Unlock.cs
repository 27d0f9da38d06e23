/*
 * Writes an unlock message into one UI text: Refresh(data) gives "Unlocks " plus the upgrade name,
 * and Refresh(data, 2) appends " level 2".
 */
using TrollsModel;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village.UI {
    public class Unlock : MonoBehaviour {
        [SerializeField] private Text text;

        public void Refresh(Upgrade data) {
            text.text = string.Format("Unlocks {0}", data.UpgradeName);
        }

        public void Refresh(Upgrade data, int level) {
            text.text = string.Format("Unlocks {0} level {1}", data.UpgradeName, level);
        }
    }
}
