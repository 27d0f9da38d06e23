/*
 * Holds maximum counts for units, spells and ultimates, plus default and banned name lists for
 * each of the three, under a rule Name.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class ArmyRule :  INamedRule
	{
		[ProtoMember(1)] public string Name {set;get;}

		/// <summary>
		/// These caps are plain ints and stay 0 when absent from the data.
		/// </summary>
		[ProtoMember(2)] public int MaxUnits;
		[ProtoMember(3)] public int MaxSpells;
		[ProtoMember(4)] public int MaxUltimates;

		[ProtoMember(5)] public List<string> DefaultUnits = null;
		[ProtoMember(6)] public List<string> DefaultSpells = null;
		[ProtoMember(7)] public List<string> DefaultUltimates = null;

		[ProtoMember(8)] public List<string> BannedUnits = null;
		[ProtoMember(9)] public List<string> BannedSpells = null;
		[ProtoMember(10)] public List<string> BannedUltimates = null;
	}
}
