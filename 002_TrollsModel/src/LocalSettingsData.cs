/*
 * Local player settings serialized by protobuf: audio volumes, language, vibration, display
 * toggles, push flags per type and the nested debug settings. Reset puts the debug object, the
 * volumes and vibration back to their defaults. ToString summarises the values for logging.
 */
using System.Collections.Generic;
using System.Text;
using ProtoBuf;
using TrollsModel.Push;

namespace TrollsModel
{
    [ProtoContract(SkipConstructor = true)]
    public class LocalSettingsData
    {
        [ProtoMember(3)]
        public DebugSettingsData Debug;
        /// <summary>
        /// SkipConstructor skips these initializers during deserialization, so a stored message
        /// without a volume tag yields 0, not 1. Likewise, PushEnabled comes back null when it is
        /// absent, which ToString checks for.
        /// </summary>
        [ProtoMember(4)]
        public float MusicVolume = 1.0f;
        [ProtoMember(5)]
        public float SoundVolume = 1.0f;
        [ProtoMember(7)]
        public int Language = -1; // Uninitialized value
        [ProtoMember(6)]
        public bool Vibrate;
        [ProtoMember(8)]
        public bool Healthbars = false;
        [ProtoMember(9)]
        public bool DamageNumbers = false;
        [ProtoMember(10)]
        public bool MojoNumbers = false;
        [ProtoMember(11)]
        public float UIVolume = 1.0f;

        [ProtoMember(12)] 
        public Dictionary<PushType, bool> PushEnabled = new Dictionary<PushType, bool>();

        public LocalSettingsData()
        {
        }

        /// <summary>
        /// Changes only the debug object, the three volumes and Vibrate; language, the display
        /// toggles and PushEnabled keep their values. A new DebugSettingsData gets its field
        /// defaults, unlike a deserialized one.
        /// </summary>
        public void Reset()
        {
            Debug = new DebugSettingsData();
            MusicVolume = 1f;
            SoundVolume = 1f;
            UIVolume = 1f;
            // Set to true, unlike the field's default of false.
            Vibrate = true;
        }

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine("{Music=").Append(MusicVolume).Append(" Sound=").Append(SoundVolume).Append(" UI=").Append(UIVolume);
            s.Append(" Vibrate=").Append(Vibrate);
            s.Append(" Language=").Append(Language);
            s.Append(" Healthbars=").Append(Healthbars);
            s.Append(" DamageNumbers=").Append(DamageNumbers);
            s.Append(" MojoNumbers=").Append(MojoNumbers);
            if (Debug != null)
            {
                s.Append(" GodMode=").Append(Debug.GodMode);
                s.Append(" UseLocalServer=").Append(Debug.UseLocalServer);
            }
            if (PushEnabled != null)
            {
                s.Append(" PushEnabled [");
                foreach (KeyValuePair<PushType, bool> pushEnabled in PushEnabled)
                {
                    s.Append(" " + pushEnabled.Key + "=" + pushEnabled.Value);
                }
                s.Append(" ]");
            }
            s.Append("}");
            return s.ToString();
        }
    }
}
