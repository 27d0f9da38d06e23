/*
 * One row in the account selection list. UpdateLayout stores the given DbPlayer as Context, shows
 * its name, currency amount and update date, and wires the button. A click passes that stored
 * Context to AccountSelectionPanel.Select.
 */
using Brimedor.StateMachine;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor
{
	public class AccountEntry : BehaviourExt
	{
		[SerializeField]
		private Text accountName;
		[SerializeField]
		private Text currentStageName;
		[SerializeField]
		private Text lastUpdated;
		[SerializeField]
		private ButtonContent selectButton;

		public Text AccountName
		{
			get
			{
				return this.accountName;
			}
			set
			{
				this.accountName = value;
			}
		}

		public Text CurrentStageName
		{
			get
			{
				return this.currentStageName;
			}
			set
			{
				this.currentStageName = value;
			}
		}

		public Text LastUpdated
		{
			get
			{
				return this.lastUpdated;
			}
			set
			{
				this.lastUpdated = value;
			}
		}

		public ButtonContent SelectButton
		{
			get
			{
				return this.selectButton;
			}
			set
			{
				this.selectButton = value;
			}
		}

		public UpdateLayout.DbPlayer Context
		{
			get;
			set;
		}

		public void UpdateLayout(UpdateLayout.DbPlayer dbPlayer)
		{
			this.Context = dbPlayer;
			this.AccountName.text = dbPlayer.PlayerName;
			// Shows the amount at currency index 2 labelled as gems; this needs at least three
			// currency entries.
			this.CurrentStageName.text = dbPlayer.Currencies[2].Amount.ToString() + " Gems";
			this.LastUpdated.text = dbPlayer.Updated.ToShortDateString();
			this.SelectButton.SetListener(new UnityEngine.Events.UnityAction(this.OnClick));
		}

		// PRIVATE

		private void OnClick()
		{
			// Sends the player from the most recent UpdateLayout call.
			Singleton<AccountSelectionPanel>.Instance.Select(this.Context);
		}
	}
}
