/*
 * Holds the sound event paths of a unit, all derived from its Name.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UnitSoundRule : INamedRule, IPostProcess
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public string Spawn { get; set; }
        [ProtoMember(3)] public string Death { get; set; }
        [ProtoMember(4)] public string Celebrate { get; set; }
        [ProtoMember(5)] public string Select { get; set; }

        public override string ToString()
        {
            return ToStringUtil.ToString(this);
        }

        /// <summary>
        /// Overwrites all four paths from Name: Name "Troll" gives "Units/Troll/Spawn". A null Name
        /// concatenates as empty and gives "Units//Spawn", so Name must be set first.
        /// </summary>
        public void PostProcess()
        {
            Spawn = "Units/" + Name + "/Spawn";
            Death = "Units/" + Name + "/Death";
            Celebrate = "Units/" + Name + "/Celebrate";
            Select = "Units/" + Name + "/Select";
        }
    }
}
