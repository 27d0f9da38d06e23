/*
 * Dialog listing stored accounts, taken from the FSM context of the current scene state, which
 * must be a List of DbPlayer. Open logs an error and returns without opening when the context is
 * missing or of another type. Choosing a row passes the account to LoginServer and steps back in
 * the FSM stack.
 */
using System.Collections.Generic;
using Brimedor.StateMachine;
using Polyglot;
using UnityEngine;

namespace Brimedor
{
	public class AccountSelectionPanel : StateDialogSingleton<AccountSelectionPanel>
	{
		[SerializeField]
		private LocalizedText title;
		[SerializeField]
		private Transform accountContent;
		[SerializeField]
		private GameObject accountPrefab;

		// PRIVATE

		protected override void Initialize()
		{
			base.Initialize();
			this.title.Key = "ACCOUNT_SELECTION_TITLE";
		}

		protected override void Open()
		{
			var context = FSMStack.GetContext(Scene.State);
			if(context == null)
			{
				Log.ErrorNullRef("AccountSelection", "context", this);
				return;
			}
			var accounts = context as List<UpdateLayout.DbPlayer>;
			if(accounts == null)
			{
				Log.ErrorNullRef("AccountSelection", "serverPlayers", this);
				return;
			}
			// The rows are built before base.Open so the dialog appears already filled.
			this.Initialize(accounts);
			base.Open();
		}

		private void Initialize(List<UpdateLayout.DbPlayer> accounts)
		{
			if(accounts == null)
			{
				Log.ErrorNullRef("AccountSelection", "accounts", this);
				return;
			}
			// Old rows are removed first so entries do not accumulate across openings.
			TransformHelper.DestroyChildren(this.accountContent);
			foreach(var player in accounts)
			{
				var account = PoolService.Get<AccountEntry>(this.accountPrefab, this.accountContent);
				account.UpdateLayout(player);
			}
		}

		public void Select(UpdateLayout.DbPlayer player)
		{
			Singleton<LoginServer>.Instance.SelectAccount(player);
			FSMService.GoBackInStack();
		}
	}
}
