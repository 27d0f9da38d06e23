/*
 * Contract for types that hold a settable list of level name strings.
 */
using System;
using System.Collections.Generic;

namespace TrollsModel.Rules
{
	public interface ILevelContainer
	{
		List<String> LevelNames { get; set; }
	}
}
