/*
 * Contract for rules that carry a settable integer index.
 */
using System;

namespace TrollsModel.Rules
{
	public interface IIndexedRule 
	{
		int Index { get; set; }
	}
}
