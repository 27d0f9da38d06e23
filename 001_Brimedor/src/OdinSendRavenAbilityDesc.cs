/*
 * Extends the attack descriptor with a speed and a hover time, and overrides Logic to
 * OdinSendRavenAbility.
 */
using UnityEngine;
				
[System.Serializable]
public class OdinSendRavenAbilityDesc : AttackAbilityDesc
{
	public float Speed;
	public float HoverOverTime;

	public override System.Type Logic { get { return typeof (OdinSendRavenAbility); } }
}
