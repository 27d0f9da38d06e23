/*
 * Contract for rules that expose a read-only RuleType.
 */
using System;

namespace TrollsModel.Rules
{
	public interface ITypedRule
	{
		RuleType Type { get; }
	}
}
