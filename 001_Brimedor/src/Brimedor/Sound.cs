/*
 * Turns game events into named audio items and plays them through AudioController, skipping null
 * or empty names. Serialized fields hold the item names set in the inspector, grouped partly into
 * nested types whose own Play methods call back into the singleton instance. Volumes for the "Sfx"
 * and "UI" categories are stored in LocalSettings. The volume setters write the setting and push
 * it to AudioController straight away. On service start the class waits for settings to load
 * before pushing both volumes. Fade-outs run as coroutines driven by an inspector curve.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TrollsModel.Rules;

namespace Brimedor
{
	public class Sound : ServiceSingleton<Sound>
	{
		[System.Serializable]
		public class CollectSounds
		{
			[SerializeField]
			[Audio]
			private string upgrade;
			public string Upgrade
			{
				get{ return upgrade; }
				set{ upgrade = value; }
			}

			[SerializeField]
			[Audio]
			private string achievement;
			public string Achievement
			{
				get{ return achievement; }
				set{ achievement = value; }
			}

			public void PlayUpgrade()
			{
				// Goes through Sound.Instance rather than a held reference, so the service must
				// exist when this runs; Play ignores an unset name.
				Sound.Instance.Play(Upgrade);
			}

			public void PlayAchievement()
			{
				Sound.Instance.Play(Achievement);
			}
		}

		[SerializeField]
		private CollectSounds collect;

		[SerializeField]
		private GUISounds gui;

		[Audio]
		[SerializeField]
		private string unlockLevel;

		[SerializeField]
		[Audio]
		private string selectLevel;

		[SerializeField]
		[Audio]
		private string guideTalk;

		[SerializeField]
		[Audio]
		private string guideClose;

		[SerializeField]
		[Audio]
		private string fireworks;

		[Audio]
		[SerializeField]
		private string raidWarning;
			
		[SerializeField]
		[Audio]
		private List<string> stars;

		[SerializeField]
		private AnimationCurve fadeOut;

		[System.Serializable]
		public class UpgradeSound
		{
			[SerializeField]
			private UpgradeType upgradeType;
			public UpgradeType UpgradeType
			{
				get{ return upgradeType; }
				set{ upgradeType = value; }
			}

			[SerializeField]
			private string audio;
			public string Audio
			{
				get{ return audio; }
				set{ audio = value; }
			}

			public void Play()
			{
				Sound.Instance.Play(Audio);
			}
		}

		[SerializeField]
		[TwoColumnList("upgradeType", "audio")]
		private List<UpgradeSound> offCooldown = new List<UpgradeSound>(5);

		/// <summary>
		/// Category names must match those known to AudioController; adding a name here makes the
		/// Sfx volume setting apply to that category too.
		/// </summary>
		private readonly List<string> sfxCategories = new List<string>() { "Sfx" };
		private readonly List<string> uiCategories = new List<string>() { "UI" };

		/// <summary>
		/// Reads and writes go straight to LocalSettings; setting a value also reapplies it to
		/// every category in sfxCategories.
		/// </summary>
		public float SfxVolume
		{
			get{ return Singleton<LocalSettings>.Instance.SfxVolume; }
			set
			{
				Singleton<LocalSettings>.Instance.SfxVolume = value;
				UpdateSfxSound ();
			}
		}

		public float UIVolume
		{
			get{ return Singleton<LocalSettings>.Instance.UIVolume; }
			set
			{
				Singleton<LocalSettings>.Instance.UIVolume = value;
				UpdateUISound ();
			}
		}

		protected override void InitializeService ()
		{
			// Volumes are not applied here, since settings may not be loaded yet; OnSettingsLoaded
			// applies both once they are.
			Singleton<LocalSettings>.Instance.ListenForSettingsLoaded (OnSettingsLoaded);
		}

		private void OnSettingsLoaded()
		{
			UpdateSfxSound ();
			UpdateUISound ();
		}

		private void UpdateSfxSound()
		{
			float volume = Singleton<LocalSettings>.Instance.SfxVolume;
			for (int index = 0; index < sfxCategories.Count; ++index)
			{
				string category = sfxCategories [index];
				AudioController.SetCategoryVolume(category, volume);
			}
		}

		private void UpdateUISound()
		{
			float volume = Singleton<LocalSettings>.Instance.UIVolume;
			for (int index = 0; index < uiCategories.Count; ++index)
			{
				string category = uiCategories [index];
				AudioController.SetCategoryVolume(category, volume);
			}
		}

		public void Play(string audioItemName)
		{
			if (!string.IsNullOrEmpty (audioItemName))
			{
				AudioController.Play (audioItemName);
			}
		}
		/// <summary>
		/// Empty names and names AudioController cannot resolve do nothing; otherwise the fade
		/// starts at once on the item's Volume.
		/// </summary>
		public void FadeOutAudioItem(string audioItemName)
		{
			if (!string.IsNullOrEmpty(audioItemName))
			{
				AudioItem audio = AudioController.GetAudioItem(audioItemName);
				if (audio != null)
				{
					StartCoroutine(AnimateAudioVolume(audio, fadeOut));
				}
			}
		}

		public void PlayRaidWarning()
		{
			Play(raidWarning);
		}

		/// <summary>
		/// Samples the curve once per frame from time 0 until scaled game time passes 1 second,
		/// e.g. about 61 samples at a steady 60 fps. The last value set is the one at the final
		/// sample at or below 1. Time.deltaTime is scaled, so the fade stalls while the time scale
		/// is 0.
		/// </summary>
		IEnumerator AnimateAudioVolume(AudioItem item, AnimationCurve curve)
		{
			float time = 0f;
			while (time <= 1f)
			{
				item.Volume = curve.Evaluate(time);
				yield return null;
				time += Time.deltaTime;
			}
		}

		public void Stop(string audioItemName)
		{
			if (!string.IsNullOrEmpty (audioItemName))
			{
				AudioController.Stop (audioItemName);
			}
		}

		public void PlayUpgradeCollect()
		{
			collect.PlayUpgrade();
		}

		public void PlayClick()
		{
			Play (gui.Click);
		}

		public void PlayOpenWindow()
		{
			Play (gui.OpenWindow);
		}

		public void PlayCloseWindow()
		{
			Play (gui.CloseWindow);
		}

		public void PlaySelect()
		{
			Play (gui.Select);
		}

		public void PlayGemPurchase()
		{
			Play (gui.PurchaseGems);
		}
			
		public void PlaySpendGems()
		{
			Play (gui.SpendGems);
		}

		public void PlayFightButton()
		{
			Play(gui.Fight);
		}

		public void PlayPlacementFailed()
		{
			Play (gui.PlacementFailed);
		}

		public void PlayPlacement()
		{
			Play (gui.Placement);
		}

		public void PlaySellTroll()
		{
			Play(gui.SellTroll);
		}

		public void PlayAchievementCollect()
		{
			collect.PlayAchievement();
		}

		public void PlayUnlockLevel()
		{
			Play(unlockLevel);
		}

		public void PlaySelectLevel()
		{
			Play(selectLevel);
		}

		public void PlayOffCooldown(UpgradeType type)
		{
			// The predicate skips null list entries; if nothing matches, the null check below
			// leaves the call silent.
			UpgradeSound cooldownSound = offCooldown.FindFirstOrDefault(sound => sound != null && sound.UpgradeType == type);
			if (cooldownSound != null)
			{
				cooldownSound.Play();
			}
		}

		public void PlayGuide()
		{
			Play(guideTalk);
		}

		public void PlayCloseGuide()
		{
			Play(guideClose);
		}

		public void PlayStar(int star)
		{
			// Star numbers are 1-based: star 1 plays stars[0] and star 3 plays stars[2]. A star of
			// 0, a negative star, or one above the list length plays nothing.
			int index = star - 1;
			if (index >= 0 && index < stars.Count)
			{
				Play(stars[index]);
			}
		}

		public void PlayFireworks()
		{
			Play(fireworks);
		}
	}
}
