/*
 * Sets a label to say which upgrade type's maximum level is raised, using the enum member's name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village.UI
{
    public class MaxLevel : MonoBehaviour
    {
        [SerializeField] Text text;

        public void Refresh(TrollsModel.Rules.UpgradeType type)
        {
            text.text = string.Format("Increases max Level of {0}", System.Enum.GetName(typeof(TrollsModel.Rules.UpgradeType), type));
        }
    }
}
