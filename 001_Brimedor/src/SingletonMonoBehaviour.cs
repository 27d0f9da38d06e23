/// <summary>
/// The same as Singleton; the instance that Instance returns is the singleton object.
/// </summary>
public class SingletonMonoBehaviour<T> : Singleton<T>, ISingletonMonoBehaviour where T : class
{
	bool ISingletonMonoBehaviour.isSingletonObject
	{
		get { return HasInstance() && ReferenceEquals(Instance, this); }
	}
}
