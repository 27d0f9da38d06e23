/*
 * Pairs a unit name with an AttachmentPoint value, serialized with protobuf.
 */
namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class AttachedUnitRule  {
		[ProtoBuf.ProtoMember(1)]
		public string Unit { get; set; }

		[ProtoBuf.ProtoMember(2)]
		public AttachmentPoint AttachmentPoint { get; set; }
	}
}
