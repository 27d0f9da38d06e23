/*
 * Categories of item, from bundles and trolls through spells and upgrades to gold, gates and ads.
 */
namespace Brimedor
{
	public enum ItemType
	{
		Bundle,
		Troll,
		Spell,
		Upgrade,
		Gold,
		Gate,
		Ads
	}
}
