/*
 * Singleton holding the player's current league group and a ranked list of its players. Each
 * server action (join, buy ticket, reroll, refresh, collect) shares OnServerUpdate. That handler
 * raises GroupUpdated only when the response contains league data. UpdateLeagueGroup rebuilds
 * Players from a server group, sorts it by points and assigns gem rewards by rank. Play selects a
 * stage on the server, then fades out and loads army selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class League : Singleton<League>
{
    private League()
    {
        Players = new List<LeaguePlayer>();
    }

    public static event Action GroupUpdated;

    public DbLeagueGroup Group { get; private set; }
    public List<LeaguePlayer> Players { get; private set; }

    public void Join() { LoginServer.Execute("LeagueGroup/Join", ServerRequest.Default, OnServerUpdate); }

    /// <summary>
    /// The cost grows with both rerolls and tier: 2 rerolls at tier 1 costs (2+1) × (1+1) × 10 = 60
    /// gold.
    /// </summary>
    public int RerollGoldCost
    {
        get
        {
            var playerLeagueGroup = Singleton<LoginServer>.Instance.Account.LeagueGroup;
            return (playerLeagueGroup.Rerolls + 1) * (playerLeagueGroup.Tier + 1) * 10;
        }
    }

    /// <summary>
    /// The length of the ticket price list is the maximum number of tickets that can be bought.
    /// </summary>
    public bool CanPurchaseTicket()
    {
        var playerLeagueGroup = Singleton<LoginServer>.Instance.Account.LeagueGroup;
        return playerLeagueGroup.TicketsPurchased < Group.TicketGemPrices.Length;
    }

    public void PurchaseTicket() { LoginServer.Execute("LeagueGroup/PurchaseTicket", ServerRequest.Default, OnServerUpdate); }

    public void RerollStages() { LoginServer.Execute("LeagueGroup/Reroll", ServerRequest.Default, OnServerUpdate); }

    public void Refresh() { LoginServer.Execute("LeagueGroup/Get", ServerRequest.Default, OnServerUpdate); }

    /// <summary>
    /// Sends the level name and stage index with the reward fixed to "Default", and starts the
    /// scene change only after the server responds.
    /// </summary>
    public void Play(GeneratedLevel level, int gameIndex)
    {
        var request = new SelectLeagueStageRequest { Name = level.Name, Reward = "Default", StageIndex = gameIndex };
        LoginServer.Execute("LeagueGroup/Select", request,
            response => { StartCoroutine(OpenArmySelection(level, level)); });
    }

    public void CollectLeagueRewards()
    {
        LoginServer.Execute("LeagueGroup/Collect", ServerRequest.Default, OnServerUpdate);
    }

    IEnumerator OpenArmySelection(GeneratedLevel generatedLevel, GeneratedLevel generated)
    {
        yield return FadeToBlack.Instance.HideGame();
        yield return Brimedor.SceneService.LoadArmySelection(this, generated, null, null);
    }

    private void OnServerUpdate(PlayerResponse res)
    {
        if (res == null) { return; }

        if (res.PlayerLeagueGroup != null || res.LeagueGroup != null) { GroupUpdated?.Invoke(); }
    }


    public void UpdateLeagueGroup(DbLeagueGroup dbLeagueGroup)
    {
        // The player's index refers to the server's player order, so it is read before sorting and
        // is -1 when the account has no league group.
        int playerIndex = Singleton<LoginServer>.Instance.Account.LeagueGroup?.Index ?? -1;
        Group = dbLeagueGroup;
        Players.Clear();
        DbLeaguePlayer[] dbLeaguePlayers = Group.Players;
        // An empty or missing player list is logged and leaves Players empty with no rewards
        // assigned.
        if (dbLeaguePlayers == null || dbLeaguePlayers.Length == 0)
        {
            Log.ErrorNullRef("league", "leaguePlayers", this);
            return;
        }

        int[] gemRewards = Group.GemRewards;

        for (int i = 0; i < dbLeaguePlayers.Length; i++)
        {
            DbLeaguePlayer leaguePlayer = dbLeaguePlayers[i];
            // Me is set before the sort, so it stays with the correct player after reordering.
            bool me = i == playerIndex;
            Players.Add(new LeaguePlayer(leaguePlayer, me, 0));
        }

        // Sorts in descending order of league points, so index 0 is first place.
        Players.Sort((LeaguePlayer a, LeaguePlayer b) => b.LeaguePoints - a.LeaguePoints);

        for (var i = 0; i < Players.Count; i++)
        {
            if (gemRewards.Length <= 0) { continue; }

            // Places beyond the reward list get its last value: with rewards [50, 20, 10] and five
            // players, they receive 50, 20, 10, 10, 10.
            int reward = i < gemRewards.Length ? gemRewards[i] : gemRewards[gemRewards.Length - 1];
            Players[i].GemReward = reward;
        }
    }

    public class LeaguePlayer
    {
        public LeaguePlayer(DbLeaguePlayer dbLeaguePlayer, bool me, int gemReward)
        {
            Me = me;
            DbLeaguePlayer = dbLeaguePlayer;
            GemReward = gemReward;
        }

        public int GemReward { get; set; }

        public bool Me { get; private set; }
        DbLeaguePlayer DbLeaguePlayer { get; set; }
        public int LeaguePoints => DbLeaguePlayer.LeaguePoints;
        public string PlayerName => DbLeaguePlayer.PlayerName;
    }
}
