/*
 * Base for ability visuals: empty virtual hooks for cast, action, finish, cooldown and interrupt
 * that subclasses override as needed. Play places an effect on the caster or in the target grid
 * cell.
 */
using UnityEngine;

public class Visual : PausableCoroutineBehaviour
{
    public string Tag;

    public virtual void DoCast(Ability ability)
    {
    }

    public virtual void DoAction(Ability ability)
    {
    }


    public virtual void DoFinish(Ability ability)
    {
    }

    public virtual void DoCooldown(Ability ability)
    {
    }

    public virtual void DoInterrupt(Ability ability)
    {
    }

    public void Play(Effect effect, PlayEffectMode mode, AbilityArgs args)
    {
        // Mode values other than the two listed play nothing.
        switch (mode)
        {
            case PlayEffectMode.OnCaster:
                effect.Play();
                break;
            case PlayEffectMode.InTargetGrid:
                effect.Play(args.Grid);
                break;
        }
    }

    public enum PlayEffectMode
    {
        OnCaster = 0,
        InTargetGrid = 1,
    }
}
