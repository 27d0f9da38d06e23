/*
 * Contract for deciding whether something is available at a given DateTime.
 */
using System;

namespace TrollsModel.Rules
{
	public interface IEventTime
	{
		bool AvailableAt (DateTime dateTime);
	}
}
