/*
 * Persists user preferences in a LocalSettingsData and applies the saved language on load.
 * OnLoaded resets the data after a failed load, ensures the push-enabled map exists, and syncs the
 * language between Data and Localization before handing off to the base. Each setter returns early
 * when the value is unchanged (volumes within 0.01) and otherwise marks the data dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Polyglot;
using TrollsModel;
using TrollsModel.Push;

/// <summary>
/// Local reference for user settings.
/// </summary>
public class LocalSettings : ProtobufSettings<LocalSettings, LocalSettingsData>
{
    #region Overrides of Singleton

    protected override void OnLoaded(bool success)
    {
        if (!success)
        {
            // Failed loads start from Data.Reset(), so the fields below are read from reset data.
            Data.Reset();
        }
        // An empty map is supplied when none was loaded, because IsPushEnabled and SetPushEnabled
        // index it without null checks.
        Data.PushEnabled = Data.PushEnabled ?? new Dictionary<PushType, bool>();

        // With -1 stored, the language Localization currently has is copied into Data; any other
        // value is cast to Language and applied.
        if (Data.Language == -1)
        {
            Data.Language = (int)Localization.Instance.SelectedLanguage;
        }
        else
        {
            Localization.Instance.SelectedLanguage = (Language)Data.Language;
        }

        // Called last, after the data is repaired and the language applied.
        base.OnLoaded(success);
    }

    #endregion // Overrides of Singleton

    /// <summary>
    /// Indicates if vibration is enabled.
    /// </summary>
    public bool Vibration
    {
        get { return Data.Vibrate; }
        set
        {
            if (value == Data.Vibrate)
            {
                return;
            }

            Data.Vibrate = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Shows the healthbars.
    /// </summary>
    public bool Healthbars
    {
        get {return Data.Healthbars;}
        set
        {
            if (value == Data.Healthbars)
            {
                return;
            }

            Data.Healthbars = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Volume of music in the game.
    /// </summary>
    public float MusicVolume
    {
        get { return Data.MusicVolume; }
        set
        {
            // Changes smaller than 0.01 are ignored. Example: 0.500 to 0.505 is dropped, while
            // 0.50 to 0.52 is stored.
            if (Math.Abs(value - Data.MusicVolume) < 0.01f)
            {
                return;
            }

            Data.MusicVolume = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Volume of effect sounds in the game
    /// </summary>
    public float SfxVolume
    {
        get { return Data.SoundVolume; }
        set
        {
            if (Math.Abs(value - Data.SoundVolume) < 0.01f)
            {
                return;
            }

            Data.SoundVolume = value;
            SetDirty();
        }
    }

    public float UIVolume
    {
        get { return Data.UIVolume; }
        set
        {
            if (Math.Abs(value - Data.UIVolume) < 0.01f)
            {
                return;
            }

            Data.UIVolume = value;
            SetDirty();
        }
        
    }

    /// <summary>
    /// Selected language of the app.
    /// </summary>
    public int Language
    {
        get { return Data.Language; }
        set
        {
            if (Equals(value, Data.Language))
            {
                return;
            }

            // This only stores the number; unlike OnLoaded, it does not change Localization's
            // selected language.
            Data.Language = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Whether to show damage numbers or provide an intensity in units explosion
    /// </summary>
    public bool DamageNumbers
    {
        get { return Data.DamageNumbers; }
        set
        {
            if (value == Data.DamageNumbers)
            {
                return;
            }

            Data.DamageNumbers = value;
            SetDirty();
        }
    }

    public bool MojoNumbers
    {
        get { return Data.MojoNumbers; }
        set
        {
            if (value == Data.MojoNumbers)
            {
                return;
            }

            Data.MojoNumbers = value;
            SetDirty();
        }
    }

    public bool IsPushEnabled(PushType type)
    {
        // TimedReminder and None ask whether any type is enabled. They return true if at least one
        // stored flag is true.
        if (type == PushType.TimedReminder || type == PushType.None)
        {
            return Data.PushEnabled.Any(pushEnabled => pushEnabled.Value);
        }

        if (Data.PushEnabled.ContainsKey(type))
        {
            return Data.PushEnabled[type];
        }

        // An unknown type is added as disabled and marked dirty, so this read can change the saved
        // data.
        Data.PushEnabled.Add(type, false);
        SetDirty();
        return false;
    }

    public void SetPushEnabled(PushType type, bool pushEnabled)
    {
        // Adds or overwrites the flag; only enabling calls LocalPushService.PushEnabled, and
        // disabling makes no call there.
        Data.PushEnabled.AddOrUpdate(type, pushEnabled);
        SetDirty();

        if (pushEnabled)
        {
            Singleton<LocalPushService>.Instance.PushEnabled();
        }
    }
}
