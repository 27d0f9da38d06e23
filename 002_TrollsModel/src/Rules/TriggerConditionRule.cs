/*
 * Protobuf-net message carrying a single Category string for a trigger condition.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace TrollsModel.Rules
{
  [ProtoContract(SkipConstructor = true)]
  public class TriggerConditionRule
  {
    [ProtoMember(1)] public string Category;
  }
}
