/*
 * Pairs a visual name with an AttachmentPoint for buff effects, serialized with protobuf.
 */
namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class BuffFxVisualRule {
		[ProtoBuf.ProtoMember(1)]
		public string Visual;

		[ProtoBuf.ProtoMember(2)]
		public AttachmentPoint AttachmentPoint { get; set; }
	}
}
