/*
 * Protobuf-net message pairing a trigger event type with its condition and the list of effects to
 * apply.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
  [ProtoContract(SkipConstructor = true)]
  public class TriggerRule
  {
    [ProtoMember(1)] public UnitEffectTriggerType Type;
    [ProtoMember(2)] public TriggerConditionRule Conditions;
    [ProtoMember(3)] public List<ApplyEffectRule> Effects;
  }
}
