/*
 * Debug switches held in the local settings and serialized by protobuf: mostly boolean toggles,
 * two integer level overrides, a server address and an optional starting push payload. The gaps in
 * the member numbers leave those tags unassigned.
 */
using ProtoBuf;
using TrollsModel.Push;
using TrollsModel.Rules;

namespace TrollsModel
{
	[ProtoContract(SkipConstructor = true)]
	public class DebugSettingsData
	{
		const string DefaultServerAddress = "localhost:8081";

		[ProtoMember(1)]
		public bool Collision;
		[ProtoMember(4)]
		public bool FSM;
		[ProtoMember(6)]
		public bool FastSkip;
		[ProtoMember(8)]
		public bool GodMode;
		[ProtoMember(9)]
		public bool StatusBars;
		[ProtoMember(10)]
		public bool HighMojoSpawnRate;
		[ProtoMember(11)]
		public bool HighGoldSpawnRate;

		[ProtoMember(13)]
		public bool InfiniteMojo;
		[ProtoMember(14)]
		public bool LogEverything;
		[ProtoMember(15)]
		public bool FastRecharge;

		[ProtoMember(17)]
		public bool ReservedTiles;
		/// <summary>
		/// SkipConstructor means deserialization runs no field initializers. This default therefore
		/// applies only to instances built with new, such as the one LocalSettingsData.Reset
		/// creates; stored data without tag 18 leaves the field null.
		/// </summary>
		[ProtoMember(18)]
		public string ServerAddress = DefaultServerAddress;
		[ProtoMember(19)]
		public bool UseLocalServer;
		[ProtoMember(21)]
		public bool ServerLog;
		[ProtoMember(22)]
		public bool GUINames;
		[ProtoMember(23)]
		public bool ShowLocalizationKeys;
		[ProtoMember(26)]
		public bool AbilityBars;
		[ProtoMember(27)]
		public bool Targeting;
		[ProtoMember(28)]
		public int OverrideVikingLevel;
		[ProtoMember(29)]
		public int OverrideTrollLevel;
		[ProtoMember(30)]
		public bool SkipTutorials;
		[ProtoMember(31)]
		public bool BuildingInfo;
		[ProtoMember(32)]
		public bool DebugButtons;
		[ProtoMember(33)]
		public bool OffersInfo;
		[ProtoMember(34)]
		public bool AlwaysReturnMultipleAccounts;
		[ProtoMember(35)]
		public bool Winrates;
		[ProtoMember(36)]
		public bool StarCounts;
		[ProtoMember(37)]
		public bool TotalFieldRect;
		[ProtoMember(38)]
		public bool GameFieldRect;
		[ProtoMember(39)]
		public bool GridRect;

		[ProtoMember(40)]
		public PushData StartPushData;
	}
}
