/*
 * Holds inspector-set limits for a repeating tip popup and the two counters checked against them.
 * Timer is set from outside and reset by ShowTips, and Counter counts how often the tip has shown.
 * CanPlay compares both with the limits and with the current numbers of vikings and trolls.
 * Initialize clears both counters.
 */
using System;
using System.Linq;
using System.Collections;
using TrollsModel.Rules;
using Brimedor;
using System.Collections.Generic;
using UnityEngine;

namespace Brimedor.Tutorial
{
	[Serializable]
	public class ReminderSettings 
	{
		[SerializeField, Tooltip("Only show when we dont have enough trolls")]
		private int maxTrolls;
		
		[SerializeField, Tooltip("How long can we go before placing a troll")]
		private float maxTimer = 7.0f;
		
		[SerializeField, Tooltip("How many vikings must be on screen before we show")]
		private int minimumVikings = 1;
		
		[SerializeField, Tooltip("Only show x amounts of times")]
		private int maxPopupCount = 2;
		
		public float Timer { get; set; }
		public int Counter { get; set; }
		
		public float MaxTimer { get { return maxTimer; } set { maxTimer = value; } }
		public int MinimumVikings { get { return minimumVikings; } set { minimumVikings = value; } }
		public int MaxTrolls { get { return maxTrolls; } set { maxTrolls = value; } }
		public int MaxPopupCount { get { return maxPopupCount; } set { maxPopupCount = value; } }
		
		public bool CanPlay()
		{
			int vikingCount = PausableSingleton<Stage>.Instance.Registry.FindVikings().Count();
			int trollCount = PausableSingleton<Stage>.Instance.Registry.FindTrolls().Count();
			
			// A MaxTrolls or MaxPopupCount of zero removes that limit. With MaxPopupCount 2, the
			// tip can show while Counter is 0 or 1 but not once it is 2.
			return 	Timer >= MaxTimer 
				&& 	vikingCount >= MinimumVikings && 
					(trollCount < MaxTrolls || MaxTrolls == 0) && 
					(Counter < MaxPopupCount || MaxPopupCount == 0);
		}
		
		public IEnumerator ShowTips(float tipsDuration, string key)
		{
			Timer = 0;
			Counter++;
			
			yield return Singleton<GameTutorial>.Instance.ShowTips(key);

			// Keeps the coroutine alive for tipsDuration seconds after the tip appears, ending
			// sooner if the fight stops, so a caller yielding on it waits that long.
			float durationEnd = Time.time + tipsDuration;
			while(PausableSingleton<Stage>.Instance.Fight && Time.time < durationEnd)
			{
				yield return null;
			}
		}
		
		public void Initialize()
		{
			Counter = 0;
			Timer = 0;
		}
	}
}
