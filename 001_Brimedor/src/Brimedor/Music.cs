using UnityEngine;

namespace Brimedor
{
	/// <summary>
	/// Plays one music track at a time, at the music volume of the local settings.
	/// </summary>
	public class Music : ServiceSingleton<Music>
	{
		private const string Category = "Music";

		[SerializeField]
		[Audio]
		private string villageMusic;

		[SerializeField]
		[Audio]
		private string upgradeCollect;

		private string current;

		public float Volume
		{
			get { return Singleton<LocalSettings>.Instance.MusicVolume; }
			set
			{
				Singleton<LocalSettings>.Instance.MusicVolume = value;
				UpdateVolume();
			}
		}

		protected override void InitializeService()
		{
			Singleton<LocalSettings>.Instance.ListenForSettingsLoaded(UpdateVolume);
		}

		private void UpdateVolume()
		{
			AudioController.SetCategoryVolume(Category, Volume);
		}

		public void PlayVillageMusic()
		{
			Play(villageMusic);
		}

		public void PlayUpgradeCollect()
		{
			Play(upgradeCollect);
		}

		/// <summary>
		/// The track playing stops first; asking for the track already playing keeps it going.
		/// </summary>
		private void Play(string track)
		{
			if (track == current)
			{
				return;
			}
			if (!string.IsNullOrEmpty(current))
			{
				AudioController.Stop(current);
			}
			current = track;
			if (!string.IsNullOrEmpty(track))
			{
				AudioController.Play(track);
			}
		}
	}
}
