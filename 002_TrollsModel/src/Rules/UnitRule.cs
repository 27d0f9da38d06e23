/*
 * Serializable definition of a unit type: prefab, side, size, levels, visuals, sounds, tile flags
 * and death variants. PostProcess completes a loaded rule in three ways. It rebuilds the sound
 * paths from Name. It adds default textures and a default death when the data gave none.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UnitRule : IContainsLevels<UnitLevelRule>, IIconName, ILocalizedName, INamedRule, IOfferIconName, IPostProcess, ISelectable, ISortOrder
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public string IconName { get; set; }
        [ProtoMember(3)] public List<UnitLevelRule> Levels { get; set; }
        [ProtoMember(4)] public string Prefab;
        [ProtoMember(5)] public UnitSide Side;
        [ProtoMember(6)] public int SortOrder { get; set; }
        [ProtoMember(7)] public UnitClass Class { get; set; }
        [ProtoMember(8)] public float Width;
        [ProtoMember(9)] public float Height;
        [ProtoMember(10)] public List<string> Categories { get; set; }
        [ProtoMember(14)] public string ImpactSoundTag;
        [ProtoMember(20)] public UnitAnimationRule Animations { get; set; }
        [ProtoMember(21)] public string NameLocalizationKey { get; set; }
        [ProtoMember(22)] public float VikingSpawnXOffset { get; set; }
        [ProtoMember(27)] public UnitSoundRule Sounds { get; set; }
        [ProtoMember(29)] public TileRule Tile { get; set; }
        [ProtoMember(31)] public bool Selectable { get; set; }
        [ProtoMember(32)] public List<UnitTexture> Textures { get; set; }
        [ProtoMember(33)] public AttachedUnitRule AttachedUnit { get; set; }
        [ProtoMember(34)] public bool Immovable { get; set; }

        [ProtoMember(35)] public string OfferIconName { get; set; }
        [ProtoMember(36)] public UnitLayer Layer;
        [ProtoMember(17)] public Dictionary<string, string> Renderers;
        [ProtoMember(37)] public List<UnitDeathRule> Deaths { get; set; }

        public void PostProcess()
        {
            PostProcessUtil.PostProcess(this, this);
            // Sounds is always replaced, discarding any deserialized value, and its paths come
            // only from Name.
            Sounds = new UnitSoundRule {Name = Name};
            Sounds.PostProcess();
            // A null list and an empty list both get the defaults. The list holds the shared
            // static UnitTexture instances, so changing one of them changes it for every unit that
            // uses the defaults.
            if (Textures == null || Textures.Count == 0)
            {
                Textures = new List<UnitTexture>(3);
                Textures.Add(UnitTexture.DefaultNormal);
                Textures.Add(UnitTexture.DefaultDamaged);
                Textures.Add(UnitTexture.DefaultDeath);
            }
            if (Deaths == null || Deaths.Count == 0)
            {
                // The default is a single Regular death that plays the "Death" animation, with
                // FadeWaitForClip set and a FadeDuration of 0.1.
                Deaths = new List<UnitDeathRule>();
                Deaths.Add(new UnitDeathRule{ Death = Death.Regular, Animation = "Death", FadeWaitForClip = true, FadeDuration = 0.1f});
            }
        }

        /// <summary>
        /// Prints Name, NameLocalizationKey and SortOrder, which are the ToStringUtil interfaces
        /// this class implements.
        /// </summary>
        public override string ToString()
        {
            return ToStringUtil.ToString(this);
        }
    }
}
