/*
 * ExportAll calls Export once for each rule file, in the order listed. Export reads that file's
 * JSON into the given type through the JSON serializer and writes the same object through the
 * protobuf serializer under the same name. Both serializers come from
 * DataSerializationManager.Instance on every call, and no state is kept between files.
 */
using Brimedor.Storage;
using TrollsModel;
using TrollsModel.Push;
using TrollsModel.Rules;
using TrollsModel.ShopRules;
using TrollsModel.TutorialRules;

/// <summary>
/// Makes the rule files that Rules.LoadAllRules reads (&lt;bytesFolder&gt;/&lt;Name&gt;.bytes, protobuf)
/// from their readable sources (&lt;jsonFolder&gt;/&lt;Name&gt;.json), through the project's serializers.
/// </summary>
public static class RuleSources
{
	/// <summary>
	/// Export does not catch errors, so the first file whose read or write throws ends the run, and
	/// the files listed after it are not written.
	/// </summary>
	public static void ExportAll(string jsonFolder, string bytesFolder)
	{
		Export<RuleDictionary<ArmyRule>>("ArmyRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<AssetBundleRule>>("AssetBundles", jsonFolder, bytesFolder);
		Export<GameRules>("GameRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<PowerCurveRule>>("PowerCurveRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<AchievementRule>>("AchievementRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<CampaignRule>>("CampaignRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<OfferRule>>("OfferRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<UpgradeRule>>("UpgradeRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<BuildingRule>>("BuildingRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<UnitRule>>("UnitRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<LevelCostRule>>("LevelCostRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<LevelTemplateRule>>("LevelTemplateRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<ObjectiveRule>>("ObjectiveRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<TileMapRule>>("TileMapRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<TimedEventRule>>("TimedEventRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<TutorialRule>>("TutorialRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<SpellRule>>("SpellRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<LaneRule>>("LaneRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<ResourceRule>>("ResourceRules", jsonFolder, bytesFolder);
		// Most entries are RuleDictionary of a rule type. GameRules is a single object and
		// LevelRules has a dictionary type of its own, so each name's type argument must match the
		// shape of that JSON.
		Export<LevelRuleDictionary>("LevelRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<BuffRule>>("BuffRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<VillageEntityRule>>("VillageEntityRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<LevelBackgroundRule>>("LevelBackgroundRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<UIRule>>("UIRules", jsonFolder, bytesFolder);
		Export<RuleDictionary<PushMessageRule>>("PushMessageRules", jsonFolder, bytesFolder);
	}

	private static void Export<T>(string name, string jsonFolder, string bytesFolder)
	{
		IDataSerializer json = DataSerializationManager.Instance.GetSerializer(StorageFormat.Json);
		IDataSerializer proto = DataSerializationManager.Instance.GetSerializer(StorageFormat.Proto);
		// For example, name "ArmyRules" with jsonFolder "J" reads "J/ArmyRules.json".
		T rules = json.Deserialise<T>(PathType.Filepath, jsonFolder + "/" + name + ".json");
		// The output path is the name with no extension added, unlike the input's ".json".
		proto.Seralize(rules, PathType.Filepath, bytesFolder + "/" + name);
	}
}
