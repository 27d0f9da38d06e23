/*
 * Fills one league leaderboard row from League.LeaguePlayer data. The local player's name gets "
 * (me)" added to it. The Rank label shows the player's league points rather than a position. The
 * reward shows the player's gem reward.
 */
using TrollsModel.Rules;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Leagues
{
	public class LeaguePlayer : BehaviourExt
	{
		[SerializeField]
		Text playerName = null;

		public Text PlayerName
		{
			get { return playerName; }
		}

		[SerializeField]
		IntLabel rank = null;

		public IntLabel Rank
		{
			get { return rank; }
		}

		[SerializeField]
		CurrencyContent reward = null;

		public CurrencyContent Reward
		{
			get { return reward; }
		}

		public void UpdateLayout(League.LeaguePlayer leaguePlayer)
		{
			var name = leaguePlayer.PlayerName;
			if (leaguePlayer.Me)
			{
				name += " (me)";
			}

			PlayerName.text = name;
			Rank.Value = leaguePlayer.LeaguePoints;

			Reward.UpdateLayout(new CurrencyValue(Currency.Gems, leaguePlayer.GemReward), false);
		}
	}
}
