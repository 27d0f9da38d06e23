using ProtoBuf;

namespace TrollsModel.Push
{
	/// <summary>
	/// Local is 0 and is therefore the default.
	/// </summary>
	public enum PushSource
	{
		// A push originating from this very device.
		Local,
		// A push originating from a server or such.
		Remote,
	}
}
