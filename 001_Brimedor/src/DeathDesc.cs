/*
 * Maps each death kind to an audio item name and plays the matching sound.
 */
using UnityEngine;
using Brimedor;

public class DeathDesc : Desc
{
  [SerializeField]
  [AudioAttribute (typeof(TrollsModel.Rules.Death))]
  private string[] audioItemNames;


  public string[] AudioItemNames
  {
    get
    {
      return audioItemNames;
    }
    set
    {
      audioItemNames = value;
    }
  }

  /// <summary>
  /// The death enum value is used directly as the array index; an index past the end or an empty
  /// name plays nothing.
  /// </summary>
  public void PlaySound (DeathArgs args)
  {
    int audioIndex = (int)args.Death;

    if (AudioItemNames.Length > audioIndex) {
      string audioItem = AudioItemNames [audioIndex];
      if (!string.IsNullOrEmpty (audioItem)) {
        Sound.Instance.Play (audioItem);
      }
    }
  }
}
