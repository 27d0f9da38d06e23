/*
 * Sets a label telling how much an upgrade raises a currency's capacity, naming the currency by
 * its enum member name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village.UI
{
  public class Capacity : MonoBehaviour
  {
    [SerializeField] private Text text;

    public void Refresh(TrollsModel.Rules.Currency currency, float count)
    {
      text.text = string.Format("Increases {0} capacity by {1}", System.Enum.GetName(typeof(TrollsModel.Rules.Currency), currency), count);
    }

  }

}
