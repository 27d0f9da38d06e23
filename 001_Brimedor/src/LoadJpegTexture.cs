/*
 * Loads an image from a Resources TextAsset holding encoded bytes and shows it on this object's
 * RawImage or, if there is none, on its Renderer's material. Load starts the LoadTexture
 * coroutine, which runs Init on first use, loads the asset synchronously or asynchronously,
 * decodes it into one reused Texture2D and assigns it. The LoadState field tracks progress; every
 * early exit still ends in Loaded so IsLoading clears. DestroyTexture detaches the texture and
 * sets the state back to Initialized, so a later Cache call loads again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadJpegTexture : BehaviourExt
{
    private bool initialized;
    [SerializeField] private string resourcePath;

    [SerializeField] private bool useAsync;
    private LoadState state;
    private RawImage image;
    private Material material;
    private Texture2D texture2D;

    public Texture2D Texture2D { get { return texture2D; } }
    /// <summary>
    /// True in every state but Loaded, so also before any load has started.
    /// </summary>
    public bool IsLoading { get { return(state != LoadState.Loaded); } }

    public string ResourcePath { get { return resourcePath; } set { resourcePath = value; } }

    private void Init()
    {
        // RawImage takes priority; the material is looked up only when there is no RawImage.
        if (image == null)
            image = GetComponent<RawImage>();
        if (image == null && GetComponent<Renderer>())
            material = GetComponent<Renderer>().material;

        state = LoadState.Initialized;
    }

    public void Load(string path)
    {
        // The coroutine is started only in play mode or in the editor; LoadTexture picks the
        // synchronous path for edit mode.
        if (Application.isPlaying || Application.isEditor)
        {
            StartCoroutine(LoadTexture(false, path));
        }
    }

    public void Cache()
    {
        // Skips the load when one is running or has finished, because the enum order puts Loading
        // and Loaded after Initialized.
        if (state >= LoadState.Loading)
            return;

        Load(ResourcePath);
    }

    private IEnumerator LoadTexture(bool oneFrameDelay, string path)
    {
        // Init runs only from Start; after DestroyTexture the state is Initialized, so the cached
        // components are kept.
        if (state == LoadState.Start)
            Init();

        state = LoadState.Loading;

        if (oneFrameDelay)
            yield return null;

        if (image == null && material == null)
        {
            state = LoadState.Loaded;
            yield break;
        }

        if (string.IsNullOrEmpty(path))
        {
            state = LoadState.Loaded;
            yield break;
        }

        TextAsset textAsset = null;
        // Synchronous load when async is off or in edit mode, where the loop below would wait
        // across frames.
        if (!useAsync || (Application.isEditor && !Application.isPlaying))
        {
            textAsset = Resources.Load(path, typeof (TextAsset)) as TextAsset;
        }
        else
        {
            var request = Resources.LoadAsync(path, typeof (TextAsset));
            while (!request.isDone)
                yield return null;

            textAsset = request.asset as TextAsset;
        }

        if (textAsset == null)
        {
            state = LoadState.Loaded;
            yield break;
        }

        if (texture2D == null)
            texture2D = new Texture2D(4, 4);
        texture2D.LoadImage(textAsset.bytes);
        // The TextAsset is unloaded once its bytes are decoded; only the texture is kept.
        Resources.UnloadAsset(textAsset);

        if (image != null)
        {
            image.texture = texture2D;
        }
        else
        {
            material.mainTexture = texture2D;
        }

        state = LoadState.Loaded;
    }

    public void DestroyTexture()
    {
        if (image != null && image.mainTexture != null)
            image.texture = null;
        if (material != null && material.mainTexture != null)
            material.mainTexture = null;

        texture2D = null;

        Resources.UnloadUnusedAssets();

        state = LoadState.Initialized;
    }

    public enum LoadState
    {
        Start,
        Initialized,
        Loading,
        Loaded
    }
}
