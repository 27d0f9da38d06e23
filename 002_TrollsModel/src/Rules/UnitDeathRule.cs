/*
 * Serializable description of one way a unit dies, with its animation, hidden renderers, fx, color
 * and fade settings.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UnitDeathRule
    {
        [ProtoMember(1)] public Death Death { get; set; }

        [ProtoMember(2)] public string Animation { get; set; }

        [ProtoMember(3)] public List<string> HideRenderers { get; set; }

        [ProtoMember(4)] public DeathFxVisualRule[] Fx { get; set; }

        [ProtoMember(5)] public float[] Color;
        [ProtoMember(6)] public float Decolor;
        [ProtoMember(7)] public float Overbright;
        [ProtoMember(8)] public bool FadeWaitForClip;
        [ProtoMember(9)] public float FadeDelay;
        /// <summary>
        /// Deserialization skips the constructor, so this 0.1 applies only to instances created
        /// with new.
        /// </summary>
        [ProtoMember(10)] public float FadeDuration = 0.1f;
    }
}
