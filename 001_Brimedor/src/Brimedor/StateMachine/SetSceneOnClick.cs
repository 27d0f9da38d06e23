/*
 * A button that, on click, finds the configured scene, loads it asynchronously in a coroutine on
 * this component, and invokes onDone when loading completes.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Brimedor.StateMachine
{
  public class SetSceneOnClick : AbstractButton
  {
    [SerializeField]
    private SceneState sceneState;

    [SerializeField]
    private UnityEvent onDone;

    protected override void OnClick()
    {
      GameScene s = SceneService.FindScene(sceneState.Scene);
      StartCoroutine(s.LoadAsync(this, null, Done, null));
    }

    private void Done()
    {
      if (onDone != null)
      {
        onDone.Invoke();
      }
    }
  }
}
