/*
 * Protobuf rule for one village entity: its prefab, position, flip flag, linked upgrade or
 * campaign, sounds, construction-site assets, shop flags and status flags. IsBuilding and
 * IsCampaign come from whether the upgrade name or campaign name is non-empty. PostProcess runs
 * the shared post-processing and then derives the selection sound from the prefab.
 */
using System;
using ProtoBuf;
using TrollsModel.Rules;

namespace TrollsModel
{
	[ProtoContract(SkipConstructor=true)]
	public class VillageEntityRule : INamedRule, IPostProcess, ILocalizedName, IUpgradeName
	{
		[ProtoMember(1)]
		public string Name { get; set; }

		[ProtoMember(2)]
		public String Prefab;

		[ProtoMember(3)]
		public Single X;

		[ProtoMember(4)]
		public Single Y;

		[ProtoMember(5)]
		public string UpgradeName { get; set; }
		
		[ProtoMember(7)]
		public string CampaignName;
		
		[ProtoMember(8)]
		public string NameLocalizationKey { get; set; }

		[ProtoMember(9)]
		public Boolean Flipped;
		
		[ProtoMember(10)]
		public UpgradeType UpgradeType;

		[ProtoMember(11)]
		public String SelectionSound;

		[ProtoMember(12)]
		public String ConstructionSitePrefab;

		[ProtoMember(13)]
		public String ConstructionSiteSound;

		[ProtoMember(14)]
		public ShopType ShopType;

		[ProtoMember(15)]
		public Boolean ComingSoon;
		
		[ProtoMember(16)]
		public Boolean League;
		
		public Boolean IsBuilding
		{
			get
			{
				return !String.IsNullOrEmpty(UpgradeName);
			}
		}
		
		public Boolean IsCampaign
		{
			get
			{
				return !String.IsNullOrEmpty(CampaignName);
			}
		}

		#region Overrides

		/// <summary>
		/// This is true when the two flag values share any bit, or when type is zero, which matches
		/// every entity. For example, entity value 0x3 and type 0x2 share bit 0x2, so the result is
		/// true, while 0x1 and 0x2 share no bit, so the result is false.
		/// </summary>
		public bool IsAnyUpgradeType(UpgradeType type)
		{
			return (UpgradeType & type) != 0 || type == 0;
		}

		/// <summary>
		/// The shared step runs first. SelectionSound is then overwritten with "Buildings/" plus
		/// Prefab regardless of its deserialized value, so Prefab "Mill" gives "Buildings/Mill".
		/// </summary>
		public void PostProcess()
		{
			TrollsModel.Rules.PostProcessUtil.PostProcess (this);
			SelectionSound = "Buildings/" + Prefab;
		}

		public override string ToString()
		{
			return ToStringUtil.ToString (this);
		}

		#endregion
	}
}
