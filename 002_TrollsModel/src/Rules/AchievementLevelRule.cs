/*
 * Holds one indexed level of an achievement: a Count, Gems, Gold and Supply amounts, a MinLevel
 * and localization keys, with a compact text form.
 */
using System.Text;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class AchievementLevelRule : IIndexedRule, ILocalizedDesc, ILocalizedName, INamedRule
	{
		[ProtoMember(5)] public string Name { get; set; }
		[ProtoMember(6)] public int Index { get; set; }
		[ProtoMember(1)] public int Count = 0;
		[ProtoMember(2)] public int Gems = 0;
		[ProtoMember(3)] public int Gold = 0;
		[ProtoMember(4)] public int MinLevel = 0;
		[ProtoMember(9)] public int Supply = 0;

		[ProtoMember(7)]
		public string NameLocalizationKey { get; set; }
		[ProtoMember(8)]
		public string DescLocalizationKey { get; set; }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder ();
			sb.Append ("{").Append (Name).Append ("(").Append (Index).Append ("), Count=").Append (Count);

			// Only positive values are listed. For example, Name "L1", Index 2, Count 10, Gems 5
			// and all other values zero give "{L1(2), Count=10, 5Gems}".
			if (MinLevel > 0)
				sb.Append (", MinLevel=").Append (MinLevel);
			if (Gems > 0)
				sb.Append (", ").Append (Gems).Append ("Gems");
			if (Gold > 0)
				sb.Append (", ").Append (Gold).Append("Gold");
			if (Supply > 0)
				sb.Append(", ").Append(Supply).Append(" Supply");

			sb.Append ("}");
			return sb.ToString ();
		}
	}
}
