/*
 * Logic-free containers for league data. A group holds players, a finish time and reward and price
 * arrays; a stage holds power level, points and seed; a player's group link holds tier, stages,
 * ticket timing and counters. DateTime values are stored as received, without UTC conversion.
 */
using System;

public class DbLeaguePlayer
{
    public string PlayerName { get; set; }
    public int LeaguePoints { get; set; }
}

public class DbLeagueGroup
{
    public string _id { get; set; }
    public DateTime FinishAt { get; set; }
    public bool Finished { get; set; }
    public DbLeaguePlayer[] Players { get; set; }
    public int[] GemRewards { get; set; }
    public int[] TicketGemPrices { get; set; }
    public int[] RerollGoldPrices { get; set; }
}

public class DbLeagueStage
{
    public int PowerLevel { get; set; }
    public int LeaguePoints { get; set; }
    public int Seed { get; set; }
}

public class DbPlayerLeagueGroup
{
    public string Id { get; set; }
    public int Index { get; set; }
    public int Tier { get; set; }
    public DbLeagueStage[] Stages { get; set; }
    public DateTime NextTicketAt { get; set; }
    public int Rerolls { get; set; }
	public int TicketsPurchased { get; set; }
}
