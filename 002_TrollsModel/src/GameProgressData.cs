/*
 * Persistent player progress serialized by protobuf: play statistics, prompts already shown,
 * unlocked levels, armies and per-stage data. The contract has no SkipConstructor, so the
 * constructor runs before deserialization. Every collection therefore starts non-null, and callers
 * can add to it on a fresh instance.
 */
using System;
using System.Collections.Generic;
using TrollsModel.Push;
using TrollsModel.Rules;
using ProtoBuf;

namespace TrollsModel
{
	[ProtoContract]
	public class GameProgressData
    {
		[ProtoMember(1)]
		public int Version;
		[ProtoMember(5)]
		public bool PremiumShopItemPurchased;
		[ProtoMember(19)]
		public int Experience;

        [ProtoMember(27)]
        public string LastCampaignPlayed;

		[ProtoMember(2)]
		public TutorialData Tutorial = new TutorialData();

		[ProtoMember(6)]
		public bool AskedForReview;
		[ProtoMember(7)]
		public bool CheckedForInvites;
		[ProtoMember(8)]
		public int InviteRewardsAcceptedCount;
		[ProtoMember(9)]
		public bool AskedForFacebookLike;

		[ProtoMember(12)]
		public int TotalSecondsPlayed;

		/// <summary>
		/// Counters keyed by name. The dictionary indexer throws KeyNotFoundException for a missing
		/// key, so reading a name that was never counted needs TryGetValue or ContainsKey.
		/// </summary>
		[ProtoMember(13)]
		public Dictionary<string, int> VikingKillCounts = new Dictionary<string, int>();
		
		[ProtoMember(14)]
		public List<string> TipsViewed = new List<string>();
		
		[ProtoMember(18)]
		public Dictionary<LevelType, int> LevelTypeWinCounts = new Dictionary<LevelType, int>();
		[ProtoMember(20)]
		public Dictionary<string, int> SpellCastCounts = new Dictionary<string, int>();

		/// <summary>
		/// The field keeps tag 21, so stored data that has it still deserializes. The tag must not
		/// be given to another member.
		/// </summary>
		[System.Obsolete]
		[ProtoMember(21)]
		public List<string> LevelsCompleted = new List<string>();
		[ProtoMember(22)]
		public Dictionary<string, int> UnitTypePlaceCounts = new Dictionary<string, int>();

		[ProtoMember(23)]
		public List<ArmyData> Armies = new List<ArmyData>();

	    /// <summary>
	    /// Holds DateTime.MinValue when the stored data lacks this tag.
	    /// </summary>
	    [ProtoMember(29)]
	    public DateTime UtcCreatedTime { get; set; }

        [ProtoMember(30)]
        public DateTime UtcLastPremiumPurchaseTime { get; set; }

        [ProtoMember(32)] 
		public List<string> LevelsUnlocked = new List<string>();

		[ProtoMember(33)]
		public List<LocationType> LocationsViewed = new List<LocationType>();

		[ProtoMember(34)]
		public List<string> CampaignsViewed = new List<string>();

		[ProtoMember(35)]
		public Dictionary<string, string> CurrentCampaignStage = new Dictionary<string, string>();

		[ProtoMember(36)]
		public Dictionary<string, StageData> Stages = new Dictionary<string, StageData>();

        [ProtoMember(38)]
        public Dictionary<PushType, int> AskedForPushCount = new Dictionary<PushType, int>();
    }
}
