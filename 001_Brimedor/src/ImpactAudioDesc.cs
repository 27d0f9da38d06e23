/*
 * Picks an audio item from a flat table using an attack tag and an impact tag, then plays it
 * through Sound. AudioItems is laid out in blocks by impact tag. Each block holds
 * AttackAudioTags.Count entries, one for each attack tag in list order.
 */
using System.Collections.Generic;
using UnityEngine;
using Brimedor;

[System.Serializable]
public class ImpactAudioDesc : Desc
{
  [SerializeField]
  private List<string> attackAudioTags;

  [SerializeField]
  private List<string> impactAudioTags;

  [SerializeField]
  private List<string> audioItems;

  public List<string> AttackAudioTags
  {
    get
    {
      return attackAudioTags;
    }
    set
    {
      attackAudioTags = value;
    }
  }

  public List<string> ImpactAudioTags
  {
    get
    {
      return impactAudioTags;
    }
    set
    {
      impactAudioTags = value;
    }
  }

  public List<string> AudioItems
  {
    get
    {
      return audioItems;
    }
    set
    {
      audioItems = value;
    }
  }

  /// <summary>
  /// Returns silently if either tag is null or empty.
  /// </summary>
  public void PlaySound (string attackAudioTag, string impactAudioTag)
  {
    if (string.IsNullOrEmpty (attackAudioTag)) {
      return;
    }

    if (string.IsNullOrEmpty (impactAudioTag)) {
      return;
    }

    int impactIndex = impactAudioTags.FindIndex (
                        delegate (string item) {
        return item == impactAudioTag;
      }
                      );
    int attackCount = AttackAudioTags.Count;
    int attackIndex = AttackAudioTags.FindIndex (
                        delegate (string item) {
        return item == attackAudioTag;
      }
                      );

    // With 3 attack tags, impact index 2 and attack index 1 give 2*3+1 = 7. A tag missing from its
    // list gives -1, which takes the out-of-range branch.
    int audioIndex = (impactIndex < 0 || attackIndex < 0) ? -1 : (impactIndex * attackCount) + attackIndex;

    // A slot that is found but holds an empty name is logged as a null reference. Any index
    // outside AudioItems, including -1, is logged as out of range. Nothing plays in either case.
    if (audioIndex >= 0 && audioIndex < AudioItems.Count) {
      string audioItem = AudioItems [audioIndex];
      if (!string.IsNullOrEmpty (audioItem)) {
        Sound.Instance.Play (audioItem);
      } else {
        Log.ErrorNullRef (
          "HitDesc",
          "attackAudioTag=" + attackAudioTag + "[" + attackIndex + "], impactAudioTag=" +
          impactAudioTag + "[" + impactIndex + "] @ AudioItems[" + audioIndex + "] in" + this,
          this);
      }
    } else {
      Log.Error ("HitDesc", ErrorCode.INDEX_OUT_OF_RANGE,
                 "index (" + audioIndex + ") >= AudioItems.Count (" + AudioItems.Count + ")", this);
    }
  }
}
