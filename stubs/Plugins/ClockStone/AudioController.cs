// Stand-in for ClockStone Audio Toolkit's AudioController: silent; keeps category volumes, items and what is playing.
using System.Collections.Generic;

public static class AudioController
{
	private static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
	private static readonly Dictionary<string, AudioItem> items = new Dictionary<string, AudioItem>();
	private static readonly HashSet<string> playing = new HashSet<string>();

	/// <summary>
	/// Only records the ID and plays nothing; the toolkit's Play returns an AudioObject, not the
	/// AudioItem.
	/// </summary>
	public static AudioItem Play(string audioID)
	{
		playing.Add(audioID);
		return GetAudioItem(audioID);
	}

	public static bool Stop(string audioID)
	{
		return playing.Remove(audioID);
	}

	public static AudioItem GetAudioItem(string audioID)
	{
		AudioItem item;
		if (!items.TryGetValue(audioID, out item))
		{
			item = new AudioItem();
			items[audioID] = item;
		}
		return item;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		categoryVolumes[name] = volume;
	}
}
