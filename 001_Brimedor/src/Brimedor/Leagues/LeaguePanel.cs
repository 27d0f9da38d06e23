/*
 * Shows the player's league state. Before joining it shows the join view. Once in a league it
 * shows the ongoing view with the ranked players, the ticket count, the tier and two countdowns.
 * UpdateLayout redraws on League.GroupUpdated and LoginServer.AccountUpdated, and again on Open
 * after asking League to refresh. Update ticks both countdowns every frame. The fight button's
 * label and its action follow the same three cases: finished, has tickets, or out of tickets.
 */
using Polyglot;
using System;
using System.Collections;
using System.Collections.Generic;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Leagues
{
	public class LeaguePanel : StateDialogSingleton<LeaguePanel>
	{
		[SerializeField]
		LocalizedText title = null;

		[SerializeField]
		GameObject leaguePlayerPrefab = null;

		[SerializeField]
		Transform leaguePlayerParent = null;

		[SerializeField]
		GameObject join = null;

		[SerializeField]
		ButtonContent joinButton = null;

		[SerializeField]
		GameObject ongoing = null;

		[SerializeField]
		ButtonContent fightButton = null;

		[SerializeField]
		IntLabel leaguePoints = null;

		[SerializeField]
		IntLabel ticketCount = null;

		[SerializeField]
		StringLabel leagueTier = null;

		[SerializeField]
		Text fightButtonText = null;

		[SerializeField]
		StringLabel timeText = null;

		[SerializeField]
		StringLabel ticketTimeText = null;

		readonly List<LeaguePlayer> players = new List<LeaguePlayer>();

		public override IEnumerator Start()
		{
			yield return base.Start();

			// These are subscribed in Start rather than Open, so they are not tied to Open and
			// Close, and the layout also rebuilds when these events fire.
			League.GroupUpdated += UpdateLayout;
			LoginServer.AccountUpdated += UpdateLayout;
		}

		protected override void Open()
		{
			base.Open();
			// UpdateLayout draws whatever group League holds at this moment.
			Singleton<League>.Instance.Refresh();
			UpdateLayout();
		}

		protected override void Close()
		{
			base.Close();
			// Returns every pooled row and empties the list, so the next CreatePlayers starts from
			// nothing.
			PoolService.PutAndClear(leaguePlayerPrefab, players);
		}

		void Update()
		{
			// Null when the League singleton does not exist or has no group, and then both timers
			// stay as they were.
			var league = Singleton<League>.HasInstance() ? Singleton<League>.Instance.Group : null;
			if (league != null)
			{
				UpdateTime(league);
				UpdateTicketTime(Singleton<LoginServer>.Instance.Account.LeagueGroup);
			}
		}

		void UpdateTime(DbLeagueGroup league)
		{
			// For example, FinishAt 90.7 seconds away gives 90 after FloorToInt, which is what
			// gets formatted. At or past the finish the label is blanked and hidden.
			var span = league.FinishAt - Clock.UtcNow;
			if (span > TimeSpan.Zero)
			{
				timeText.Value = Upgrades.FormatedProgressString(Mathf.FloorToInt((float)span.TotalSeconds));

				timeText.gameObject.SetActive(true);
			}
			else
			{
				timeText.Value = string.Empty;
				timeText.gameObject.SetActive(false);
			}
		}

		void UpdateTicketTime(DbPlayerLeagueGroup league)
		{
			// A default NextTicketAt means no ticket timer is running. That case, a missing group
			// and a time already passed all fall through to hiding the label.
			if (league != null && league.NextTicketAt != default(DateTime))
			{
				var span = league.NextTicketAt - Clock.UtcNow;
				if (span > TimeSpan.Zero)
				{
					ticketTimeText.Value = Upgrades.FormatedProgressString(Mathf.FloorToInt((float)span.TotalSeconds));
					ticketTimeText.gameObject.SetActive(true);
					return;
				}
			}
			ticketTimeText.Value = string.Empty;
			ticketTimeText.gameObject.SetActive(false);
		}

		void UpdateLayout()
		{
			title.Key = "LEAGUE_TITLE";

			var league = Singleton<League>.HasInstance() ? Singleton<League>.Instance.Group : null;

			var hasLeague = league != null;

			join.SetActive(!hasLeague);
			ongoing.SetActive(hasLeague);

			// Player rows are rebuilt even when there is no league and the ongoing view is hidden.
			CreatePlayers();

			joinButton.SetListener(OnJoin);
			fightButton.SetListener(OnFight);

			ticketCount.Value = Currencies.Get(Currency.Tickets);

			// Get tier from players player
			var playerLeague = Singleton<LoginServer>.Instance.Account.LeagueGroup;
			// The tier text comes from a localization key made by prefixing "LEAGUE_" to the tier,
			// with "-" when the account has no group.
			leagueTier.Value = playerLeague != null ? Localization.Get("LEAGUE_" + playerLeague.Tier) : "-";

			// The same checks as OnFight, in the same order. A finished league gives "finish", one
			// or more tickets gives "fight", and otherwise the label is "buy ticket" if a ticket
			// can be bought, or "wait".
			if (league != null)
			{
				if (league.Finished)
				{
					fightButtonText.text = Localization.Get("LEAGUE_FINISH");
				}
				else if (Currencies.Get(Currency.Tickets) > 0)
				{
					fightButtonText.text = Localization.Get("LEAGUE_FIGHT");
				}
				else
				{
					fightButtonText.text = Localization.Get(Singleton<League>.Instance.CanPurchaseTicket() ? "LEAGUE_BUY_TICKET" : "LEAGUE_WAIT");
				}
			}
		}

		void OnToggle(int gameIndex)
		{}

		void OnFight()
		{
			// Assumes a group exists, which holds while the ongoing view with this button is
			// showing. When there are no tickets and none can be bought, the click does nothing.
			if (!Singleton<League>.Instance.Group.Finished)
			{
				if (Currencies.Get(Currency.Tickets) > 0)
				{
					SceneService.LoadLeagueSelection(this, null, null);
				}
				else if (Singleton<League>.Instance.CanPurchaseTicket())
				{
					Singleton<League>.Instance.PurchaseTicket();
				}
			}
			else
			{
				Singleton<League>.Instance.CollectLeagueRewards();
			}
		}

		void OnJoin()
		{
			Singleton<League>.Instance.Join();
		}

		void CreatePlayers()
		{
			// Pooled rows are returned first, so rows don't pile up when the layout redraws.
			PoolService.PutAndClear(leaguePlayerPrefab, players);
			var leaguePlayers = Singleton<League>.Instance.Players;

			for (var i = 0; i < leaguePlayers.Count; i++)
			{
				var leaguePlayer = leaguePlayers[i];
				CreatePlayer(leaguePlayer);
			}
		}

		void CreatePlayer(League.LeaguePlayer leaguePlayer)
		{
			// Rows come from the pool under the parent and are appended in League.Players order.
			var player = PoolService.Get<LeaguePlayer>(leaguePlayerPrefab, leaguePlayerParent);
			player.UpdateLayout(leaguePlayer);
			players.Add(player);
		}
	}
}
