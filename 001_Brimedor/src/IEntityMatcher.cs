/// <summary>
/// Tests an Entity through Match; true means the entity matches.
/// </summary>
public interface IEntityMatcher
{
	bool Match(Entity entity);
}
