using UnityEngine;
using Brimedor;
using System;
using JetBrains.Annotations;

// Attribute attached to the scene field which hopefully should cause the Unity Editor
// to generate a popup when that field is displayed; thus preventing you from having to type in
// strings with the risk of errors which are hard to catch at runtime.
public class SceneAttribute : AssetNameFieldAttribute {
    /// <summary>
    /// Lists .unity assets under Assets/Scenes in the editor popup.
    /// </summary>
    public SceneAttribute()
        : base("Assets/Scenes", true, true, ".unity") {
    }

}

public class SceneRoot : BehaviourExt {
    [SerializeField] private GameObject startupScriptsPrefab;

    // For convinience the scene is attached as an attribute, which is
    // used by the editor to generate a popup with correct values.
    [SerializeField]
    [Scene]  // A custom attribute to display a popup in the editor with existing scenes
    private string scene = "Test";

    // Default parameterless constructor used by serializer.
    public SceneRoot() {}

    // Runtime.
    public string Scene {
        get {
            return scene;
        }
        set {
            scene = value;
        }
    }

    /// <summary>
    /// Static, so it is shared by every SceneRoot; the startup scripts prefab is instantiated once
    /// even when several scenes load.
    /// </summary>
    static UnityEngine.Object startupScripts = null;

    [UsedImplicitly]
    public void Start() {
        // Helper objects are created before the scene registers itself, so startup scripts exist
        // when later scenes load.
        CreateHelperObjects(prefab => PoolService.Instantiate(prefab));
        if (transform.parent != null)
            Log.Error("Scene", ErrorCode.Scene, "Scene " + this + " was loaded that has a parent.", this);

        // Mark this object as dont't destroy on load and add to known scenes.
        SceneService.AddScene(scene, gameObject);

        // If the loaded scene is the editor root scene, then load the debug scene too.
        const string debugScene = "Assets/Scenes/Debug.unity";
        // The inequality check stops the debug scene from loading itself again when it is the
        // active editor scene.
        if (SceneService.IsActiveEditorScene(Scene) && Scene != debugScene) {
            SceneService.LoadSceneAdditiveAsync(debugScene);
        }
    }
    
    // Helper to render SceneRoots in editor headless.
    public GameObject CreateHelperObjects(Func<UnityEngine.Object, UnityEngine.Object> instantiate) {
        // Stays null when this root has a parent; callers must handle a null result.
        GameObject gameObject = null;
        if (transform.parent == null) {
            SceneRoot sceneRootController = GetComponentInChildren<SceneRoot>();
            gameObject = sceneRootController.GameObject;
        }
        if (startupScripts == null)
            startupScripts = instantiate(startupScriptsPrefab);
        
        return gameObject;
    }

    public void RemoveHelperObjects(Action<GameObject> destroy) {
        // Found by the name "StartupScripts", so the instantiated prefab must carry that exact
        // name.
        GameObject startupObject = GameObject.Find("StartupScripts");
        if (startupObject != null)
            destroy(startupObject);
    }
}
