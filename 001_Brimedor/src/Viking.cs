/*
 * Viking unit whose side becomes Trolls when Turncoat is set. In Awake, each instance takes the
 * next value of a shared static counter. ZSorter wraps that value to 20 slots to order units that
 * share a lane and layer in depth. On death it raises VikingKilled and updates stage stats and
 * game progress before the base death handling runs.
 */
using System;
using JetBrains.Annotations;
using TrollsModel;
using TrollsModel.Rules;
using UnityEngine;

public class Viking : Unit
{
	private static int gSortOrder;
	public bool Turncoat;
	private int sortOrder;
    public Viking()
	{
	}

	public static event Action<Viking, DeathArgs> VikingKilled;

	public VikingAI AI
	{
		get { return base.AI as VikingAI; }
	}

    protected override float GetZ(float gridX, float gridY)
    {
        return ZSorter.GetZ(gridY, (int)UnitRule.Layer, sortOrder);
    }
    
    public override void Awake()
    {
        base.Awake();
        sortOrder = gSortOrder++;
    }

	public override UnitSide Side
	{
		get { return Turncoat ? UnitSide.Trolls : UnitSide.Vikings; }
	}

    public UnitRule Einherjar { get; set; }

    protected override void OnDie(DeathArgs args)
    {
        if (VikingKilled != null)
        {
            VikingKilled(this, args);
        }

        Singleton<StageStats>.Instance.VikingWasKilled(this, args);
        Singleton<GameProgress>.Instance.VikingKilled(this.UnitRule);

        base.OnDie(args);
    }
}
