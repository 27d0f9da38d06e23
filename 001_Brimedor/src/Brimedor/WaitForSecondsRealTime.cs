/*
 * Coroutine wait in unscaled real time that keeps waiting until the given seconds pass or the
 * optional stopWhenTrue predicate returns true.
 */
using System;
using UnityEngine;

namespace Brimedor
{
	public class WaitForSecondsRealTime : CustomYieldInstruction
	{
		private float endTime;
		private Func<bool> stopWhenTrue;

		public WaitForSecondsRealTime(float seconds, Func<bool> stopWhenTrue = null)
		{
			endTime = Time.realtimeSinceStartup + seconds;
			this.stopWhenTrue = stopWhenTrue;
		}

		public override bool keepWaiting
		{
			get
			{
				return Time.realtimeSinceStartup < endTime
					&& (null == stopWhenTrue  || !stopWhenTrue());
			}
		}
	}
}
