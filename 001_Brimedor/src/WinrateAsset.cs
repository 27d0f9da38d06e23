/*
 * Holds a campaign's text assets, each a JSON map from integer keys to StageResult values. Process
 * runs every WinrateTextAsset in list order and keeps the last non-null dictionary in Current.
 * Each text asset is parsed with Json.NET only once, so later calls return the same cached
 * dictionary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class WinrateAsset
{
	[SerializeField] private int campaignId;
	[SerializeField] private List<WinrateTextAsset> textAssets;

	public Dictionary<int, StageResult> Current;

	public int CampaignId
	{
		get { return campaignId; }
		set { campaignId = value; }
	}
	public List<WinrateTextAsset> TextAssets
	{
		get { return textAssets; }
		set { textAssets = value; }
	}

	public void Process()
	{
		foreach (var textAsset in TextAssets) {
			// A later asset's dictionary replaces Current wholesale rather than merging with
			// earlier ones.
			var processed = textAsset.Process();
			if (processed != null) {
				Current = processed;
			}
		}
	}
}

[System.Serializable]
public class WinrateTextAsset
{
	[SerializeField] private TextAsset textAsset;
	private Dictionary<int, StageResult> processed;

	public TextAsset TextAsset
	{
		get { return textAsset; }
		set { textAsset = value; }
	}
	public Dictionary<int, StageResult> Process()
	{
		// With no TextAsset this returns null, which WinrateAsset.Process skips.
		if (TextAsset != null && processed == null) {
			processed = JsonConvert.DeserializeObject<Dictionary<int, StageResult>>(TextAsset.text);
		}
		return processed;
	}
}
