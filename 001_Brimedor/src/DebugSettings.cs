/*
 * Exposes debug toggles and overrides as properties backed by the Debug section of the
 * LocalSettings data. While LocalSettings is absent or not loaded, they fall back to a private
 * empty DebugSettingsData. Most getters are gated by IsDebug, so while it is false they report
 * false, 0, null or an empty string whatever is stored, while the setters still write to Data.
 * Every stored setter ends in SetDirty, which marks LocalSettings dirty and raises
 * SettingsChanged. Some setters also push the value into live objects such as Log, DebugCollision
 * or DebugTargeting, and Update holds stage mojo at 500 while InfiniteMojo reads true.
 */
using System;
using JetBrains.Annotations;
using TrollsModel;
using TrollsModel.Push;
 
/// <summary>
/// Debug settings.
/// </summary>
public class DebugSettings : ServiceSingleton<DebugSettings>
{
    /// <summary>
    /// Raised by SetDirty after a stored setting has been written; it is static, so listeners can
    /// subscribe before any instance exists.
    /// </summary>
    public static event Action SettingsChanged;

    /// <summary>
    /// The null test is needed because invoking an event that has no subscribers would throw a
    /// NullReferenceException.
    /// </summary>
    private static void FireSettingsChanged()
    {
        if (SettingsChanged != null)
        {
            SettingsChanged();
        }
    }

    /// <summary>
    /// Fallback target while LocalSettings is missing or not loaded; writes made in that state land
    /// in this object instead of the LocalSettings data.
    /// </summary>
    private readonly DebugSettingsData emptyData = new DebugSettingsData();

    /// <summary>
    /// Resolved anew on every access, so once LocalSettings finishes loading, the same property
    /// starts reading and writing its Debug section.
    /// </summary>
    private DebugSettingsData Data
    {
        get
        {
            return Singleton<LocalSettings>.HasInstance() && Singleton<LocalSettings>.Instance.Loaded ?
                Singleton<LocalSettings>.Instance.Data.Debug : emptyData;
        }
    }

    /// <summary>
    /// Stricter than Data: it also requires the loaded Data and its Debug section to be non-null,
    /// which the Data property does not check.
    /// </summary>
    public bool IsDataLoaded
    {
        get
        {
            return Singleton<LocalSettings>.HasInstance() && Singleton<LocalSettings>.Instance.Loaded &&
                Singleton<LocalSettings>.Instance.Data != null && Singleton<LocalSettings>.Instance.Data.Debug != null;
        }
    }

    /// <summary>
    /// Shared tail of every stored setter: it first marks the LocalSettings store dirty, then
    /// notifies SettingsChanged listeners, so listeners run after the change is recorded.
    /// </summary>
    private static void SetDirty()
    {
        Singleton<LocalSettings>.Instance.SetDirty();
        FireSettingsChanged();
    }

    /// <summary>
    /// Unlike the toggles below, this getter is not gated by IsDebug and returns the stored address
    /// as it is.
    /// </summary>
    public string ServerAddress
    {
        get { return Data.ServerAddress; }
        set
        {
            Data.ServerAddress = value;
            SetDirty();
        }
    }

    public bool UseCustomServer
    {
        get { return IsDebug && Data.UseLocalServer; }
        set
        {
            Data.UseLocalServer = value;
            SetDirty();
        }
    }

    public bool LogEverything
    {
        get { return IsDebug && Data.LogEverything; }
        set
        {
            Data.LogEverything = value;
            // Also applied to Log at once, so the logging level changes without anyone having to
            // read this property.
            Log.LogEverything = value;
            SetDirty();
        }
    }

    public bool AbilityBars
    {
        get { return IsDebug && Data.AbilityBars; }
        set
        {
            Data.AbilityBars = value;
            SetDirty();
        }
    }

    public bool StatusBars
    {
        get { return IsDebug && Data.StatusBars; }
        set
        {
            Data.StatusBars = value;
            SetDirty();
        }
    }

    public bool VillageBuildingInfo
    {
        get { return IsDebug && Data.BuildingInfo; }
        set
        {
            Data.BuildingInfo = value;
            SetDirty();
        }
    }

    public bool ServerLog
    {
        get { return IsDebug && Data.ServerLog; }
        set
        {
            Data.ServerLog = value;
            SetDirty();
        }
    }

    public bool Collision
    {
        get { return IsDebug && Data.Collision; }
        set
        {
            Data.Collision = value;
            // The stored value is kept even when no DebugCollision exists; only a live instance
            // gets its Show flag updated.
            if (Singleton<DebugCollision>.HasInstance())
            {
                Singleton<DebugCollision>.Instance.Show = value;
            }
            SetDirty();
        }
    }

    public bool Targeting
    {
        get { return IsDebug && Data.Targeting; }
        set
        {
            Data.Targeting = value;
            // Same pattern as Collision, applied to the DebugTargeting overlay when one exists.
            if (Singleton<DebugTargeting>.HasInstance())
            {
                Singleton<DebugTargeting>.Instance.Show = value;
            }

            SetDirty();
        }
    }

    public bool ReservedTiles
    {
        get { return IsDebug && Data.ReservedTiles; }
        set
        {
            Data.ReservedTiles = value;
            SetDirty();
        }
    }

    public bool FastSkip
    {
        get { return IsDebug && Data.FastSkip; }
        set
        {
            Data.FastSkip = value;
            SetDirty();
        }
    }

    public bool SkipTutorials
    {
        get { return IsDebug && Data.SkipTutorials; }
        set
        {
            Data.SkipTutorials = value;
            // Turning the option on also finishes the tutorial in progress; turning it off leaves
            // tutorials untouched.
            if (value)
            {
                Tutorials.FinishCurrentTutorial();
            }
            SetDirty();
        }
    }

    public bool FSM
    {
        get { return IsDebug && Data.FSM; }
        set
        {
            Data.FSM = value;
            SetDirty();
        }
    }

    public bool GodMode
    {
        get { return IsDebug && Data.GodMode; }
        set
        {
            if (value && !IsDebug)
            {
            }
            Data.GodMode = value;
            SetDirty();
        }
    }

    public bool InfiniteMojo
    {
        get { return IsDebug && Data.InfiniteMojo; }
        set
        {
            Data.InfiniteMojo = value;
            SetDirty();
        }
    }

    public bool FastRecharge
    {
        get { return IsDebug && Data.FastRecharge; }
        set
        {
            Data.FastRecharge = value;
            SetDirty();
        }
    }

    public bool ShowLocalizationKeys
    {
        get { return IsDebug && Data.ShowLocalizationKeys; }
        set
        {
            Data.ShowLocalizationKeys = value;
            SetDirty();
        }
    }

    public bool DebugButtons
    {
        get { return IsDebug && Data.DebugButtons; }
        set
        {
            Data.DebugButtons = value;
            SetDirty();
        }
    }

    public int OverrideVikingLevel
    {
        // Yields 0 while IsDebug is false, whatever level is stored.
        get { return IsDebug ? Data.OverrideVikingLevel : 0; }
        set
        {
            Data.OverrideVikingLevel = value;
            SetDirty();
        }
    }

    public int OverrideTrollLevel
    {
        get { return IsDebug ? Data.OverrideTrollLevel : 0; }
        set
        {
            Data.OverrideTrollLevel = value;
            SetDirty();
        }
    }

    [UsedImplicitly]
    public void Update()
    {
        // Returning here means the mojo hold below never runs while IsDebug is false.
        if (!IsDebug)
        {
            return;
        }

        //enforcing the infinite mojo here, when the setting is on (and we're in stage), updating the apparent value
        //too so the mojo change shows instantly in the UI
        if (InfiniteMojo && PausableSingleton<Stage>.HasInstance() && PausableSingleton<Stage>.Instance.GeneratedLevel != null &&
            !PausableSingleton<Stage>.Instance.GeneratedLevel.MojoDisabled && PausableSingleton<Stage>.Instance.Mojo.Value != 500)
        {
            PausableSingleton<Stage>.Instance.Mojo.UpdateValueAndApparent(500, false);
        }
    }

    /// <summary>
    /// The single switch that the gated getters and Update consult; as written it returns false.
    /// </summary>
    private bool IsDebug
    {
        get { return false; }
    }

    public bool AlwaysReturnMultipleAccounts
    {
        get { return IsDebug && Data.AlwaysReturnMultipleAccounts; }
        set
        {
            Data.AlwaysReturnMultipleAccounts = value;
            SetDirty();
        }
    }

    public bool Winrates
    {
        get { return IsDebug && Data.Winrates; }
        set
        {
            Data.Winrates = value;
            SetDirty();
        }
    }

    public bool StarCounts
    {
        // Reads true only when Winrates is also stored true, which is why the setter switches
        // Winrates on together with it.
        get { return IsDebug && Data.StarCounts && Data.Winrates; }
        set
        {
            Data.StarCounts = value;
            if (value)
            {
                // Goes through the Winrates property, so its own SetDirty and SettingsChanged run
                // before this setter's. Example: StarCounts = true leads to two SetDirty calls.
                Winrates = true;
            }
            SetDirty();
        }
    }

    public bool TotalFieldRect
    {
        get { return IsDebug && Data.TotalFieldRect; }
        set
        {
            Data.TotalFieldRect = value;
            SetDirty();
        }
    }

    public bool GameFieldRect
    {
        get { return IsDebug && Data.GameFieldRect; }
        set
        {
            Data.GameFieldRect = value;
            SetDirty();
        }
    }

    public bool GridRect
    {
        get { return IsDebug && Data.GridRect; }
        set
        {
            Data.GridRect = value;
            SetDirty();
        }
    }

    public PushData StartPushData
    {
        // Holds the whole push payload; StartPushType and StartUpgradeName read and write fields
        // inside it.
        get { return IsDebug ? Data.StartPushData : null; }
        set
        {
            Data.StartPushData = value;
            SetDirty();
        }
    }

    public PushType StartPushType
    {
        // Falls back to PushType.None when gated off or when no payload is stored.
        get { return IsDebug && StartPushData != null ? StartPushData.Type : PushType.None; }
        set
        {
            // The getter returns null while IsDebug is false, so the stored data is checked here.
            if (Data.StartPushData == null)
            {
                // Assigning through the property calls SetDirty, so the first write here marks the
                // data dirty twice.
                StartPushData = new PushData();
            }
            Data.StartPushData.Type = value;
            SetDirty();
        }
    }

    public string StartUpgradeName
    {
        // Returns string.Empty rather than null when no payload is available.
        get { return IsDebug && StartPushData != null ? StartPushData.UpgradeName : string.Empty; }
        set
        {
            // Same as StartPushType: a fresh PushData is stored only when none is.
            if (Data.StartPushData == null)
            {
                StartPushData = new PushData();
            }
            Data.StartPushData.UpgradeName = value;
            SetDirty();
        }
    }

    /// <summary>
    /// Enable / disable whether vikings are spawned.
    /// </summary>
    public bool NoVikings { get; set; }
}
