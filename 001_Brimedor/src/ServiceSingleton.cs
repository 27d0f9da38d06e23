/*
 * Base for singleton services whose Start coroutine gates initialization. When an enabled
 * ServiceSelector exists, the service registers with it and waits until something sets IsReady; it
 * then waits until GameProgress exists and reports Loaded, calls the overridable
 * InitializeService, and sets Initialized.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

public class ServiceSingleton<T> : Singleton<T>, IService where T : class
{
	[NonSerialized]
	private bool isReady;
	[NonSerialized]
	private bool initialized;

	public bool IsReady
	{
		get { return isReady; }
		set { isReady = value; }
	}

	public bool Initialized
	{
		get { return initialized; }
		set { initialized = value; }
	}

	[UsedImplicitly]
	public virtual IEnumerator Start()
	{
		if (Singleton<ServiceSelector>.HasInstance() && Singleton<ServiceSelector>.Instance.enabled)
		{
			Singleton<ServiceSelector>.Instance.AddService(this);
			while (!this.IsReady)
			{
				yield return null;
			}
		}

		while (!Singleton<GameProgress>.HasInstance() || !Singleton<GameProgress>.Instance.Loaded)
		{
			yield return null;
		}
		this.InitializeService();
		this.Initialized = true;
	}

	protected virtual void InitializeService()
	{
	}

	string IService.Name
	{
		get { return base.Name; }
	}

}
