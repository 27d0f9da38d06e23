/*
 * Serializable named UI definition holding the list of scene rules it contains.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TrollsModel.Rules
{
    [ProtoContract(SkipConstructor = true)]
    public class UIRule : INamedRule
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public List<SceneRule> Scenes { get; set; }
    }
}
