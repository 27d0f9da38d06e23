using UnityEngine;

/// <summary>
/// One registered instance per type; Instance finds it in the scene, or creates it on a new
/// GameObject when there is none.
/// </summary>
public class Singleton<T> : BehaviourExt where T : class
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (!HasInstance())
			{
				instance = FindObjectOfType(typeof(T)) as T;
				if (!HasInstance())
				{
					instance = new GameObject(typeof(T).Name).AddComponent(typeof(T)) as T;
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Never creates the instance.
	/// </summary>
	public static bool HasInstance()
	{
		return (instance as Object) != null;
	}

	public override void Awake()
	{
		base.Awake();
		Register(this as T);
		Initialize();
	}

	/// <summary>
	/// Also used by PausableSingleton, which keeps its instance here.
	/// </summary>
	internal static void Register(T value)
	{
		instance = value;
	}

	protected virtual void Initialize()
	{
	}

	protected virtual void Shutdown()
	{
	}

	protected virtual void OnDestroy()
	{
		Shutdown();
		if (ReferenceEquals(instance, this))
		{
			instance = null;
		}
	}

	protected UnityEngine.WaitForSeconds WaitForSeconds(float seconds)
	{
		return new UnityEngine.WaitForSeconds(seconds);
	}
}
