/*
 * Protobuf condition, one entry in a tutorial rule's condition list. Type decides which of the
 * other members matter: upgrade name and level, stage, movie, achievement and level, campaign,
 * amount, currency, location, upgrade type, factor or push type. Members that the chosen Type does
 * not use keep their defaults. ToString renders each Type as a compact, readable expression built
 * only from the members that case reads.
 */
using System;
using ProtoBuf;
using TrollsModel.Rules;
using TrollsModel.Push;

namespace TrollsModel.TutorialRules
{
	[ProtoContract(SkipConstructor=true)]
	public class TutorialConditionRule
	{
		/// <summary>
		/// Type is a public field while the parameters are properties. Member tags 8 and 13 are
		/// unused here, and reusing them would alter how existing serialized data is read.
		/// </summary>
		[ProtoMember(1)]
		public TutorialConditionType Type;

		[ProtoMember(2)]
		public String Upgrade { get; set; }
		
		[ProtoMember(3)]
		public int UpgradeLevel { get; set; }

		[ProtoMember(4)]
		public string Stage { get; set; }
		
		[ProtoMember(5)]
		public string Movie { get; set; }
		
		[ProtoMember(6)]
		public string Achievement { get; set; }
		
		[ProtoMember(7)]
		public int AchievementLevel { get; set; }
		
		[ProtoMember(9)]
		public string Campaign { get; set; }
		
		[ProtoMember(10)]
		public int Amount { get; set; }
		
		[ProtoMember(11)]
		public Currency Currency { get; set; }

		[ProtoMember(12)]
		public LocationType Location { get; set; }
		
		[ProtoMember(14)]
		public UpgradeType UpgradeType { get; set; }

		[ProtoMember(15)]
		public float Factor { get; set; }

		[ProtoMember(16)]
		public PushType PushType { get; set; }
		
		/// <summary>
		/// The string is formatted by Type. For example, HasUpgrade with Upgrade "Barracks" and
		/// UpgradeLevel 3 gives "Barracks.Level &gt;= 3". A null string member concatenates as
		/// empty, so HasPlayedStage with a null Stage gives ".Played".
		/// </summary>
		public override string ToString()
		{
			switch (Type)
			{
				case TutorialConditionType.HasUpgrade: return Upgrade + ".Level >= " + UpgradeLevel;
				case TutorialConditionType.NotHasUpgrade: return Upgrade + ".Level < " + UpgradeLevel;
				case TutorialConditionType.HasPlayedStage: return Stage + ".Played";
				case TutorialConditionType.NotHasPlayedStage: return Stage + ".NotPlayed";
				case TutorialConditionType.HasPlayedMovie: return Movie + ".Played";
				case TutorialConditionType.NotHasPlayedMovie: return Movie + ".NotPlayed";
				case TutorialConditionType.IsUpgrading: return Upgrade + ".Upgrading";
				case TutorialConditionType.NotIsUpgrading: return Upgrade + ".NotUpgrading";
				case TutorialConditionType.IsUpgradeCollectable: return Upgrade + ".Collectable";
				// Cases with no parameters print a fixed label and read no other member.
				case TutorialConditionType.AnyAchievementCollectable: return "AnyAchievementCollectable";
				// Achievement cases put the level in parentheses: Achievement "A" with
				// AchievementLevel 2 gives "A(2).Collectable".
				case TutorialConditionType.AchievementCollectable: return Achievement + "(" + AchievementLevel + ").Collectable";
				case TutorialConditionType.AchievementCollected: return Achievement + "(" + AchievementLevel + ").Collected";
				// Enum members print by name, and Factor prints with the current culture's number
				// format. For example, Gold and 0.5 give "IsMineFull Gold (0.5)".
				case TutorialConditionType.IsMineFillMoreThan: return "IsMineFull " + Currency + " (" + Factor + ")";
				case TutorialConditionType.AnyUpgradeAvailable: return "AnyUpgradeAvailable(" + UpgradeType + ")";
				case TutorialConditionType.AnyUpgradeCollectable: return "AnyUpgradeCollectable(" + UpgradeType + ")";
				case TutorialConditionType.IsUpgradeSelected: return Upgrade + ".Selected";
				case TutorialConditionType.NotIsUpgradeSelected: return Upgrade + ".NotSelected";
				case TutorialConditionType.IsCampaignSelected: return Campaign + ".Selected";
				case TutorialConditionType.NotIsCampaignSelected: return Campaign + ".NotSelected";
				case TutorialConditionType.IsStageSelected: return Stage + ".Selected";
				case TutorialConditionType.NotIsStageSelected: return Stage + ".NotSelected";
				case TutorialConditionType.NotIsUpgradeCollectable: return Upgrade + ".NotCollectable";
				// There is no separator between the prefix and the currency name: Gold with Amount
				// 100 gives "HasGold(100)".
				case TutorialConditionType.HasCurrency: return "Has" + Currency + "(" + Amount + ")";
				case TutorialConditionType.NotHasCurrency: return "NotHas" + Currency + "(" + Amount + ")";
				// Location prints its LocationType name, so Village gives "Village.Viewed".
				case TutorialConditionType.ViewedLocation: return Location + ".Viewed";
				case TutorialConditionType.NotViewedLocation: return Location + ".NotViewed";
				case TutorialConditionType.HasAccountName: return "HasAccountName";
				case TutorialConditionType.NotHasAccountName: return "NotHasAccountName";
				case TutorialConditionType.HasPlayedLeague: return "HasPlayedLeague";
				case TutorialConditionType.NotHasPlayedLeague: return "NotHasPlayedLeague";
				case TutorialConditionType.HasAvailableWorkers: return "HasAvailableWorkers: " + UpgradeType + " > " + Amount;
				case TutorialConditionType.NotHasAvailableWorkers: return "NotHasAvailableWorkers: " + UpgradeType + " > " + Amount;
				case TutorialConditionType.IsStorageFillLessThan: return "IsStorageFillLessThan(" + Currency + ", " + Factor + ")";
				case TutorialConditionType.IsStorageFillMoreThan: return "IsStorageFillMoreThan(" + Currency + ", " + Factor + ")";
				case TutorialConditionType.AnyUpgradeStarted:return "AnyUpgradeStarted(" + UpgradeType + ")";
				case TutorialConditionType.IsPushEnabled:return "IsPushEnabled(" + PushType +")";
				case TutorialConditionType.NotIsPushEnabled:return "NotIsPushEnabled(" + PushType +")";
				// Push-count cases print PushType and Amount, so TimedReminder with 2 gives
				// "HasAskedForPushCountLessThan(TimedReminder, 2)".
				case TutorialConditionType.HasAskedForPushCountLessThan:return "HasAskedForPushCountLessThan(" + PushType+", "+Amount+")";
				case TutorialConditionType.HasAskedForPushCountMoreThan:return "HasAskedForPushCountMoreThan(" + PushType+", "+Amount+")";
				case TutorialConditionType.HasLocalPushData:return "HasLocalPushData";
				case TutorialConditionType.NotHasLocalPushData:return "NotHasLocalPushData";
				case TutorialConditionType.HasLocalPushDataUpgrade:return "HasLocalPushDataUpgrade";
				case TutorialConditionType.NotHasLocalPushDataUpgrade:return "NotHasLocalPushDataUpgrade";
				// Any Type without a case above, including integer values outside the enum, prints
				// "INVALID".
				default: return "INVALID";
			}
		}
	}
}
