/// <summary>
/// An empty service; whatever it does comes from its ServiceSingleton base.
/// </summary>
public class EntityService : ServiceSingleton<EntityService>
{
}
