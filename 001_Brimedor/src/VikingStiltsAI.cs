/*
 * Casts the reincarnate ability with index 1 on every tick while health is below
 * ReincarnateHealth. It casts it once more when the viking dies, before base death handling runs.
 */
using UnityEngine;

public class VikingStiltsAI : VikingAI {

  public string ReincarnateTag;

  public float ReincarnateHealth;

  Ability reincarnate;

  protected override void Start() {
    base.Start();
    reincarnate = GetAbility(ReincarnateTag);
  }

  protected override void Advance() {
    if (Unit.HealthPercent < ReincarnateHealth) {
      reincarnate.Cast(new AbilityArgs{Index = 1});
    }
    base.Advance();
  }

  public override void OnDie(DeathArgs args) {
    reincarnate.Cast(new AbilityArgs{Index = 1});
    base.OnDie(args);
  }
}
