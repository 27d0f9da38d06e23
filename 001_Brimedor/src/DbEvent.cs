/// <summary>
/// What a player update from the server stands for; UpgradeHurried marks a paid speed-up.
/// </summary>
public enum DbEvent
{
	None,
	UpgradeHurried
}
