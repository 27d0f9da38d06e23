/// <summary>
/// The material an item is made of: normal, wood, metal or rock.
/// </summary>
public enum ItemMaterial
{
	Normal,
	Wood,
	Metal,
	Rock
}
