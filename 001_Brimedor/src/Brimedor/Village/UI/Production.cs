/*
 * Sets a label describing an increase in production per hour. For example, 0.5 per second becomes
 * 0.5 × 3600 = 1800 per hour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village.UI
{
    public class Production : MonoBehaviour
    {
        [SerializeField] Text text;

        public void Refresh(TrollsModel.Rules.Currency currency, float countPerSecond)
        {
            float countPerHour = countPerSecond * 60 * 60;
            text.text = string.Format("Increases {0} production by {1} per hour", System.Enum.GetName(typeof(TrollsModel.Rules.Currency), currency), countPerHour);
        }
    }
}
