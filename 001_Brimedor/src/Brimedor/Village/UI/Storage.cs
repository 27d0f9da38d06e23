/*
 * Writes an English sentence into a UI text, giving the currency's enum member name and the amount
 * its storage increases by.
 */
using UnityEngine;
using UnityEngine.UI;

using TrollsModel.Rules;

namespace Brimedor.Village.UI
{
	public class Storage : MonoBehaviour
	{
		[SerializeField] private Text text;

		public Storage()
		{
		}

		public void Refresh(Currency currency, float count)
		{
			text.text = string.Format("Increases {0} storage by {1}",
				System.Enum.GetName(typeof(Currency), currency),
				count);
		}
	}
}
