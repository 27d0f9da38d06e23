/*
 * Player record with its daily gem grant, upgrades, currencies, achievements, invites and league
 * group.
 */
using System;
using TrollsModel.Rules;
using Brimedor;

namespace UpdateLayout
{
    public class DbDailyGems
    {
        public int Amount { get; set; }
        public DateTime CollectAt { get; set; }
        public DateTime Until { get; set; }

        /// <summary>
        /// True only with gems waiting and a collect time already passed. Amount 5 with CollectAt
        /// 10:00 UTC is collectable at 10:01 but not at 09:59, and Amount 0 never is.
        /// </summary>
        public bool Collectable { get { return Amount > 0 && CollectAt < Clock.UtcNow; } }
    }

    public class DbPlayer
    {
        private DbDailyGems dailyGems;
        public string _id;
		public string AccountName;
		public string PlayerName;
		public string CurrentStageName;
		public int CurrentStageSeed;
		public string DeviceToken;
        public string SaveGame;
        public InviteData[] Invites;

        public System.Collections.Generic.List<DbUpgrade> Upgrades;
        public System.Collections.Generic.List<ServerCurrency> Currencies;
        public System.Collections.Generic.List<DbAchievement> Achievements;
        public int Workers;
        public DbPlayerLeagueGroup LeagueGroup;

        public DateTime Created;
        public DateTime Updated;

        public DbDailyGems DailyGems
        {
            get { return dailyGems; }
            // Assigning converts both times to UTC, and ToUniversalTime treats an Unspecified Kind
            // as local time. The setter dereferences the value, so assigning null throws
            // NullReferenceException.
            set
            {
                dailyGems = value;
                dailyGems.CollectAt = dailyGems.CollectAt.ToUniversalTime();
                dailyGems.Until = dailyGems.Until.ToUniversalTime();
            }
        }

        public override string ToString()
        {
            return RestTools.ToPrettyJson(this, 3);
        }

        public class InviteData
        {
            public string _id;
            public string FacebookId;
            public string FacebookName;
            public bool RewardReceived;
            public DateTime Created;
        }
    }
}
