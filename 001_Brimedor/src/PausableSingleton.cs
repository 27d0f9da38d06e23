using UnityEngine;

/// <summary>
/// Singleton on a PausableBehaviour: the same Instance and HasInstance as Singleton.
/// </summary>
public class PausableSingleton<T> : PausableBehaviour where T : class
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

	public static bool HasInstance()
	{
		return (instance as Object) != null;
	}

	public override void Awake()
	{
		base.Awake();
		instance = this as T;
		Initialize();
	}

	protected virtual void Initialize()
	{
	}
}
