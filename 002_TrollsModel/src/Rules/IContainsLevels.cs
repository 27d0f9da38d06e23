/*
 * Generic contract for types that hold a settable list of level entries of type T.
 */
using System.Collections.Generic;

namespace TrollsModel.Rules
{
	public interface IContainsLevels<T>
	{
		List<T> Levels { get; set; }
	}
}
