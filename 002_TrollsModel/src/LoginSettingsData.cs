/*
 * Login identity in protobuf form: one player id, plus player ids per deployment type.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel
{
    [ProtoContract(SkipConstructor = true)]
    public class LoginSettingsData
    {
        [ProtoMember(1)]
        public string PlayerId;
		[ProtoMember(2)]
		public Dictionary<DeploymentType, string> PlayerIds;
	}
}
