/*
 * Base class for one progress bar. An FSM flag shows or hides its list of contents, showing the
 * bar runs a layout refresh, and ActiveChanged reports each change to listeners such as the owning
 * bar. Subclasses supply the per-frame update and the layout refresh.
 */
using System;
using System.Collections.Generic;

using Brimedor.StateMachine;

using UnityEngine;

[Serializable]
public abstract class ProgressbarState
{
    [SerializeField] private FlagDesc flag;

    [SerializeField] private ProgressBarType type;

    [SerializeField] private List<GameObject> contents;

    public ProgressBarType Type
    {
        get { return type; }
    }

    public bool IsContentActive
    {
        get
        {
            // True when at least one entry is non-null and active in the hierarchy, so a hidden
            // parent makes it false even after SetActive(true).
            return Contents.FindAny(content => content != null && content.activeInHierarchy);
        }
    }
    
    public List<GameObject> Contents
    {
        get { return contents; }
        set { contents = value; }
    }

    public bool IsActive { get; set; }

    public event Action<bool> ActiveChanged;
    
    /// <summary>
    /// Subclasses that override this must call it, or the flag will never show or hide their
    /// contents.
    /// </summary>
    public virtual void Start()
    {
        FSMService.AddFlagChangedListener(OnFlagChanged);
    }
    
    private void OnFlagChanged(FlagDesc currentFlag, bool toggle)
    {
        if (currentFlag != flag)
        {
            return;
        }

        // Only the flag assigned to this state toggles it.
        SetActive(toggle);
    }

    public void SetActive(bool isActive)
    {
        IsActive = isActive;
        for (int i = 0; i < Contents.Count; i++)
        {
            GameObject content = Contents[i];
            if (content != null)
            {
                content.SetActive(IsActive);
            }
            else
            {
                Log.WarnNullRef("GUI.Progress", "Contents[" + i + "]");
            }
        }

        // Contents are switched on before the refresh, so refresh code that checks IsContentActive
        // sees them as active.
        if (IsActive)
        {
            UpdateLayout();
        }

        if (ActiveChanged != null)
        {
            ActiveChanged(IsActive);
        }
    }
    
    public abstract void PausableUpdate();

    protected abstract void UpdateLayout();
}
