using TrollsModel;
using TrollsModel.Rules;

/// <summary>
/// Subclasses must copy the caster's side and stats in Initialize before they use them.
/// </summary>
public abstract class Projectile : Entity {
	/// <summary>
	/// Sets up whether we should go from left to right, what's the distance and others
	/// </summary>
	public abstract void Initialize(IEffectSource caster, IEffectTarget effectTarget,
		ApplySpawnRule spawn, int rowShift);

	protected UnitSide Side { get; set; }
	protected UnitSide EnemySide { get; set; }
	protected float CriticalChance { get; set; }
	protected float DamageBonus { get; set; }
}
