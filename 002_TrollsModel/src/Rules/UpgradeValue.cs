/*
 * Serializable before-and-after pair for an upgraded value, exposing the difference and whether it
 * is nonzero.
 */
using System;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UpgradeValue
    {
        [ProtoMember(3)]
        public float OldValue { get; set; }

        [ProtoMember(4)]
        public float Value { get; set; }

        public float Delta { get { return Value - OldValue; } }

        /// <summary>
        /// float.Epsilon is the smallest positive float, so any nonzero Delta counts. OldValue 10
        /// and Value 12 give Delta 2 and true.
        /// </summary>
        public bool ShowDelta { get { return Math.Abs(Delta) > float.Epsilon; } }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("{");
            sb.Append("OldValue=" + OldValue);
            sb.Append("Value=" + Value);
            sb.Append("Delta=" + Delta);
            sb.Append("ShowDelta=" + ShowDelta);
            sb.Append("}");
            return sb.ToString();
        }
    }
}
