using System;
using UnityEngine;

/// <summary>
/// Device-side twin of DatabaseStoredSettings: the data is kept in PlayerPrefs as base64 protobuf
/// under key. It is loaded in Awake and saved on every SetDirty.
/// </summary>
public abstract class ProtobufSettings<T, TData> : Singleton<T>
  where T : class
  where TData : class, new()
{
  public bool Loaded { get; private set; }

  [SerializeField]
  private string key = typeof(T).Name;

  [System.NonSerialized]
  public TData Data;

  private event Action SettingsLoaded;

  public override void Awake()
  {
    base.Awake();
    Load();
  }

  protected virtual void OnLoaded(bool success)
  {
    if (SettingsLoaded != null)
    {
      SettingsLoaded();
    }
  }

  /// <summary>
  /// Called at once when the settings are already loaded.
  /// </summary>
  public void ListenForSettingsLoaded(Action listener)
  {
    if (Loaded)
    {
      listener();
      return;
    }

    SettingsLoaded += listener;
  }

  public void SetDirty()
  {
    PlayerPrefs.SetString(key, Protobufs.ToBase64String(Data));
    PlayerPrefs.Save();
  }

  private void Load()
  {
    string base64String = PlayerPrefs.GetString(key);
    Data = Protobufs.ToData<TData>(base64String);

    Loaded = true;
    // Nothing stored yet: OnLoaded receives false, as in DatabaseStoredSettings.
    OnLoaded(!string.IsNullOrEmpty(base64String));
  }
}
