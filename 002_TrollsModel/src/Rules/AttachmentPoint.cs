/*
 * Attachment points with explicit values 0 to 8, where None is zero.
 */
namespace TrollsModel.Rules
{
	public enum AttachmentPoint
	{
		None = 0,
		DamageNumber = 1,
		Healthbar = 2,
		Projectile = 3,
		OverheadIcon = 4,
		Ground = 5,
		Chest = 6,
		Head = 7,
		Back = 8
	}
}
