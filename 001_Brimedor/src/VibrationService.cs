/*
 * Vibrates the handheld device only when the stored local setting allows it. Reading the setting
 * gives false when no settings instance exists. Turning it on vibrates once right away, and
 * setting the same value again does nothing.
 */
using UnityEngine;

public class VibrationService : ServiceSingleton<VibrationService>
{
    public void Vibrate()
    {
        if (IsVibrateEnabled)
        {
            Handheld.Vibrate();
        }
    }
	
    public bool IsVibratePossible
    {
		get { return SystemInfo.supportsVibration; }
	}

    public bool IsVibrateEnabled
    {
        get { return Singleton<LocalSettings>.HasInstance() && Singleton<LocalSettings>.Instance.Vibration; }
        set
        {
            if (Singleton<LocalSettings>.Instance.Vibration != value)
            {
                Singleton<LocalSettings>.Instance.Vibration = value;
                if (value)
                {
                    Vibrate();
                }
            }
        }
    }
}
