/*
 * Holds global settings: battle rules, lookup tables keyed by experience event and by currency,
 * conversion rules, a rule version and nested tutorial settings.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
  [ProtoContract(SkipConstructor = true)]
  public class SettingsRule
  {
    [ProtoMember(2)] public BattleRule Battle;
    [ProtoMember(3)] public Dictionary<ExperienceEventType, int> Experience;
    [ProtoMember(4)] public Dictionary<Currency, int> StartingCurrencies;
    [ProtoMember(5)] public TimeConversionRule TimeConversion;
    [ProtoMember(6)] public GoldConversionRule GoldConversion;
    [ProtoMember(8)] public int RuleVersion;
    [ProtoMember(9)] public SettingsTutorialRule Tutorial;
  }

  [ProtoContract(SkipConstructor = true)]
  public class SettingsTutorialRule
  {
    /// <summary>
    /// SkipConstructor skips this initializer when deserializing, but an absent field still reads
    /// as 0, the int default.
    /// </summary>
    [ProtoMember(1)] public int GlobalGuideDelay = 0;
  }
}
