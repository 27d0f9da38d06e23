/*
 * A base for singleton settings whose TData is stored remotely as base64 protobuf. Load decodes
 * the string into Data and marks it loaded, and after that a per-frame loop handles uploads.
 * SetDirty starts a change delay. An upload happens only when no Stage is playing, the rate timer
 * has expired and the change delay has elapsed; after it, both timers restart.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

public abstract class DatabaseStoredSettings<T, TData> : Singleton<T>
  where T : class
  where TData : class, new()
{
  private bool dirty;

  public bool Loaded { get; private set; }

  [SerializeField]
  private string key;

  [System.NonSerialized]
  public TData Data;

  private float changeTimer;

  private float uploadTimer;

  [SerializeField]
  private float changeDelay = 1.0f;

  [SerializeField]
  private float maxUploadRate = 2.0f;

  protected DatabaseStoredSettings()
  {
  }

  protected abstract void OnLoaded(bool success);

  [UsedImplicitly]
  protected void Start()
  {
    StartCoroutine(Loop());
  }

  private IEnumerator Loop()
  {
    while (!Loaded)
    {
      yield return null;
    }

    while (true)
    {
      // Both timers freeze while a Stage is playing. With the defaults, a change made after an
      // upload waits for the 2s rate timer and then the 1s delay, so the next upload comes about
      // 3s later.
      if (!(PausableSingleton<Stage>.HasInstance() && PausableSingleton<Stage>.Instance.IsPlaying))
      {
        uploadTimer = Mathf.Max(0.0f, uploadTimer - Time.deltaTime);
        if (uploadTimer <= 0.0f && dirty)
        {
          changeTimer = Mathf.Max(0.0f, changeTimer - Time.deltaTime);
          if (changeTimer <= 0.0f)
          {
            Upload();
            changeTimer = changeDelay;
            uploadTimer = maxUploadRate;
            dirty = false;
          }
        }
      }

      yield return null;
    }
  }

  public void SetDirty()
  {
    // Repeated calls while dirty do not restart the delay, so constant edits still upload once the
    // first delay ends.
    if (dirty)
    {
      return;
    }

    changeTimer = changeDelay;
    dirty = true;
  }

  public void Load(string base64String)
  {
    Data = Protobufs.ToData<TData>(base64String);

    Loaded = true;
    // Success means only that the input string was non-empty.
    OnLoaded(!string.IsNullOrEmpty(base64String));
  }

  private void Upload()
  {
    if (Data == null)
    {
      Log.Error("Storage", ErrorCode.PlayerSaveTotalFail, "Saving '" + key + "' failed, object is lost.", GameObject);
      return;
    }

    string base64 = Protobufs.ToBase64String<TData>(Data);
    if (string.IsNullOrEmpty(base64))
    {
      Log.Error("Storage", ErrorCode.PlayerSaveSerializationFail, "Saving '" + key + "'... failed.", GameObject);
      return;
    }

    Singleton<LoginServer>.Instance.UploadSaveGame(base64);
  }
}
