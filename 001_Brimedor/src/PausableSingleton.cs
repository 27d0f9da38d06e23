/// <summary>
/// Singleton on a PausableBehaviour: the same Instance and HasInstance as Singleton, kept there.
/// </summary>
public class PausableSingleton<T> : PausableBehaviour where T : class
{
	public static T Instance
	{
		get { return Singleton<T>.Instance; }
	}

	public static bool HasInstance()
	{
		return Singleton<T>.HasInstance();
	}

	public override void Awake()
	{
		base.Awake();
		Singleton<T>.Register(this as T);
		Initialize();
	}

	protected virtual void Initialize()
	{
	}
}
