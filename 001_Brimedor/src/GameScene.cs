/*
 * Loads one scene described by a SceneState, then moves the state machine into that scene's state.
 * Load(Stopwatch) starts an additive async load and waits until GameObject is assigned. Load and
 * LoadAsync either finalize at once if loading is done or run LoadSceneAndActivate, which waits on
 * the static isLoading flag so only one such load runs at a time across all instances.
 * FinalizeLoad runs pre, optionally pushes the state with its context onto FSMStack, switches the
 * FSM, then runs post.
 */
using System.Collections;
using System.Diagnostics;
using JetBrains.Annotations;
using Brimedor;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

[System.Serializable]
public class GameScene
{
    private AsyncOperation operation;

    private static bool isLoading = false;

    public GameScene(SceneState scene)
    {
        SceneState = scene;
    }

    /// <summary>
    /// Data saved under the field name scene still loads into this field.
    /// </summary>
    [FormerlySerializedAs("scene")]
    [SerializeField]
    private SceneState sceneState;
    public SceneState SceneState
    {
        get { return sceneState; }
        set { sceneState = value; }
    }

	[System.NonSerialized]
	private GameObject gameObject;
	public GameObject GameObject { get { return gameObject; } set { gameObject = value; } }

	public bool IsStarted { get; set; }
	public float Progress
    {
	    // Without an async operation, progress is 1 once started and 0 before.
	    get { return operation != null ? operation.progress : (IsStarted ? 1 : 0); }
    }

    public bool IsDone
    {
	    get { return IsStarted && (operation == null || operation.isDone); }
    }

	public void Load(MonoBehaviour behaviour,object context = null, System.Action done = null)
	{
		if (IsDone)
		{
			FinalizeLoad(context,done);
			return;
		}
		// done is passed as the pre callback, so it runs before the FSM transition.
		behaviour.StartCoroutine(LoadSceneAndActivate(context, done));
	}

	public IEnumerator LoadAsync(MonoBehaviour behaviour, object context = null, System.Action pre = null, System.Action post = null)
	{
		if (IsDone)
		{
			FinalizeLoad(context,pre,post);
			yield break;
		}
		yield return behaviour.StartCoroutine(LoadSceneAndActivate(context, pre, post));
	}



	private IEnumerator LoadSceneAndActivate(object context, System.Action pre = null, System.Action post = null)
	{
		while (isLoading)
			yield return null;
		isLoading = true;

		if (IsStarted)
		{
			while (!IsDone)
				yield return null;
		}
		else
		{
			var load = SceneService.LoadScene(this);
			// Each value the service enumerator yields is passed on, so the caller's coroutine
			// waits on it in turn.
			while (load.MoveNext())
				yield return load.Current;
		}

		FinalizeLoad(context,pre,post);

		isLoading = false;
    }

	private void FinalizeLoad(object context = null, System.Action pre = null, System.Action post = null)
	{
		if (pre != null)
			pre();

		if (SceneState != null)
        {
            // No transition happens when the state has no FSM or is already current, so finalizing
            // twice does not re-enter it.
            if (SceneState.State.FSM != null && !SceneState.State.IsCurrentState)
            {
                if (SceneState.AddToStack)
                    FSMStack.Push(SceneState.State,context);

                Brimedor.StateMachine.FSMService.Go(SceneState.State);
            }
		}

		if (post != null)
			post();
	}

	public IEnumerator Load(Stopwatch watch)
	{
        try
		{
            operation = SceneService.LoadSceneAdditiveAsync(SceneState.Scene);
		}
		catch (System.Exception)
		{
			// A throwing load leaves IsStarted false, so IsDone stays false as well.
			yield break;
		}
		IsStarted = true;

        while (!IsDone)
            yield return null;
        
        if (IsDone)
        {
            // Waits until other code assigns GameObject through its setter.
            while (GameObject == null)
            {
                yield return null;
            }
        }
	}

	public override string ToString ()
	{
		return sceneState.Scene;
	}
}
