/*
 * Plays the heal effect at the ability's position on action, and stops it on destroy.
 */
using Brimedor;
using UnityEngine;

public class HealingVisual : Visual
{
    public Effect Effect;

    public override void DoAction(Ability ability)
    {
        Effect.Play(ability.Args.Position);
    }

    private void OnDestroy()
    {
        Effect.Stop();
    }
}
