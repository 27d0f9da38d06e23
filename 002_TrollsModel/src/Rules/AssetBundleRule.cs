/*
 * Maps a rule name to an array of asset bundle names, serialized with protobuf.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
	[ProtoContract(SkipConstructor = true)]
	public class AssetBundleRule : INamedRule
	{
		[ProtoMember(1)]
		public string Name
		{
			get;
			set;
		}

		[ProtoMember(4)]
		public string[] AssetBundles { get; set; }
	}
}
