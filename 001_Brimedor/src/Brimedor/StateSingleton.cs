/*
 * A state-driven singleton that shows or hides its Content object directly, with no dialog panel
 * and no open-state tracking; subclasses can override SetActive to change how visibility is
 * applied.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Brimedor
{
  public class StateSingleton<TPanel> : AbstractStateSingleton<TPanel>
      where TPanel : class
  {
    [SerializeField]
    private GameObject content;

    public GameObject Content
    {
        get
        {
            return content;
        }

        set
        {
            content = value;
        }
    }

    protected override void Toggle(bool toggle)
    {
      if (toggle)
      {
        SetActive(true);
      }
      else
      {
        SetActive(false);
      }
    }

    protected virtual void SetActive(bool toggle)
    {
      // Content must be assigned, since it is used without a null check.
      Content.SetActive(toggle);
    }
  }
}
