/*
 * Protobuf parameters for an ability that plays the named animation.
 */
namespace TrollsModel.Rules
{
	using ProtoBuf;

	[ProtoContract(SkipConstructor = true)]
	public class AbilityParametersPlayAnimationRule
	{
		[ProtoMember(1)]
		public string Animation { get; set; }
	}
}
