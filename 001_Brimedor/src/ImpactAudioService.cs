/*
 * Plays impact sounds for a list of units. For each unit it pairs the given attack audio tag with
 * that unit's impact sound tag and passes both to an ImpactAudioDesc loaded from Resources. Empty
 * tags, a null list, null units and units without a UnitRule are skipped.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using TrollsModel.Rules;
using UnityEngine;

public static class ImpactAudioService
{
	private static ImpactAudioDesc impactAudioDesc;

	private static string path = "AudioDescs/ImpactAudioDesc";

	/// <summary>
	/// Unity calls this automatically at runtime startup; Play relies on the descriptor it loads.
	/// </summary>
	[UsedImplicitly, RuntimeInitializeOnLoadMethod]
	public static void Init ()
	{
		impactAudioDesc = Resources.Load<ImpactAudioDesc>(path);
	}

	public static void PlaySound (string audioTag, IList<Unit> units)
	{
		if (string.IsNullOrEmpty(audioTag))
			return;

		if (units == null)
			return;

		for (int i = 0; i < units.Count; ++i)
		{
			Unit unit = units[i];
			if (unit == null)
				continue;

			UnitRule unitRule = unit.UnitRule;
			if (unitRule == null)
				continue;

			Play(audioTag, unitRule.ImpactSoundTag);
		}
	}

	private static void Play (string attackAudioTag, string impactAudioTag)
	{
		impactAudioDesc.PlaySound(attackAudioTag, impactAudioTag);
	}
}
