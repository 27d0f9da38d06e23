/*
 * Sets a label telling how much an upgrade raises moonstone at start.
 */
using TrollsModel;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village.UI
{
  public class FoodAtStart : MonoBehaviour
  {
    [SerializeField] private Text text;

    public void Refresh(float count)
    {
      text.text = string.Format("Increases moonstone at start by {0}", count);
    }

  }
}
