/*
 * Pairs a death visual name with an AttachmentPoint and a Delay, all serialized with protobuf.
 */
namespace TrollsModel.Rules
{
	[ProtoBuf.ProtoContract(SkipConstructor = true)]
	public class DeathFxVisualRule {
		[ProtoBuf.ProtoMember(1)]
		public string Visual;

		[ProtoBuf.ProtoMember(2)]
		public AttachmentPoint AttachmentPoint { get; set; }

		[ProtoBuf.ProtoMember(3)]
		public float Delay = 0;
	}
}
