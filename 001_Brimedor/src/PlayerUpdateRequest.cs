/*
 * Plain payload combining player id, stage, gold, device details, client version, queued
 * GameLogUpdate entries and recent error strings; it has no logic.
 */
using System.Collections.Generic;
using TrollsModel;

public class PlayerUpdateRequest 
{
    public int Version;
	public string _id;
    public string DeviceToken;
    public string Language;
	public string CurrentStageName;
    public int Gold;
    public List<GameLogUpdate> GameLogs;
	public string DevicePlatform;
	public string DeviceManufacturer;
	public string DeviceModel;
	public string DeviceGeneration;
    public List<string> LastErrors;
	public string ClientVersion;
}
