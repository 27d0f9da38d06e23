/*
 * Currency kinds, where None is zero and Mojo is pinned explicitly to value 5.
 */
using ProtoBuf;

namespace TrollsModel.Rules
{
	public enum Currency
	{
		None,
		Gold,
		Supply,
		Gems,
		Tickets,
		Mojo = 5
	}
}
