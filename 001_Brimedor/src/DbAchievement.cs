/// <summary>
/// Plain data record of an achievement, holding its id and level.
/// </summary>
public class DbAchievement
{
	public DbAchievement()
	{
	}

	public int _id;

	public int Level;
}
