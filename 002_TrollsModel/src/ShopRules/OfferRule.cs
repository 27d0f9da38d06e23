/*
 * Protobuf-serialized shop offer rule that carries a name, an icon, left and right flavor keys, a
 * product id and a sort order. The guide, name and description localization keys are not
 * serialized. Each getter builds its key from Name through LocalizationUtil on first read and
 * caches the result in a private field. PostProcess passes the rule to PostProcessUtil.
 */
using ProtoBuf;
using TrollsModel.Rules;

namespace TrollsModel.ShopRules
{
	[ProtoContract(SkipConstructor = true)]
	public class OfferRule : ILocalizedDesc, ILocalizedName, INamedRule, IPostProcess, ISortOrder, IIconName, ILocalizedGuide
	{
		#region Implemented Interfaces

		[ProtoMember(1)]
		public string Name { get; set; }
		[ProtoMember(16)]
		public string IconName { get; set; }
		[ProtoMember(17)]
		public string LeftFlavorKey { get; set; }
		[ProtoMember(18)]
		public string RightFlavorKey { get; set; }
		[ProtoMember(19)]
		public string ProductId { get; set; }
		[ProtoMember(20)]
		public int SortOrder { get; set; }

		/// <summary>
		/// The key is rebuilt only while the cached value is null or empty, so once it is set, a
		/// later change to Name does not change it.
		/// </summary>
		private string guideLocalizationKey;
		public string GuideLocalizationKey
		{
			get
			{
				if (string.IsNullOrEmpty(guideLocalizationKey)) {
					guideLocalizationKey = LocalizationUtil.CreateGuideRuleString(Name);
				}
				return guideLocalizationKey;
			}

			// The setter discards any assigned value, so these keys come only from the getters.
			set {}
		}

		private string nameLocalizationkey;

		public string NameLocalizationKey
		{
			get
			{
				if (string.IsNullOrEmpty(nameLocalizationkey)) {
					nameLocalizationkey = LocalizationUtil.CreateNamedRuleString(Name);
				}
				return nameLocalizationkey;
			}

			set {}
		}

		private string descLocalizationkey;

		public string DescLocalizationKey
		{
			get
			{
				if (string.IsNullOrEmpty(descLocalizationkey)) {
					descLocalizationkey = LocalizationUtil.CreateDescRuleString(Name);
				}
				return descLocalizationkey;
			}

			set {}
		}

		public void PostProcess()
		{
			PostProcessUtil.PostProcess(this);
		}
		
		#endregion
	}
}
