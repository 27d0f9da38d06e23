/*
 * Assigns a Resources texture to this object's RawImage or Renderer material while the component
 * is enabled and releases it on disable or destroy. A static per-path count, shared by every
 * instance, tracks how many enabled components use each resourcePath, and the texture is unloaded
 * only when that count reaches zero. On large screens a high-resolution variant, named by
 * appending highresPathExtension, is tried before the plain path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadTextureWhileEnabled : MonoBehaviour
{
    /// <summary>
    /// Shared across all instances and keyed by resourcePath, so the high- and low-resolution
    /// variants of one path share a single count.
    /// </summary>
    private static Dictionary<string, int> resourcesLoaded = new Dictionary<string, int>();
    public string resourcePath;
    public string highresPathExtension = "_x2";
    private bool initialized;
    /// <summary>
    /// Set when this instance has added to the count, so UnloadTexture subtracts at most once per
    /// enable even though both OnDisable and OnDestroy call it.
    /// </summary>
    private bool counted;
    public int maxLowresScreenSize = 1024;
    bool forceLowres = false;
    private RawImage image;
    private Material material;
    [SerializeField] private Rect uvRectangle = new Rect(0, 0, 1, 1);

    private void Init()
    {
        if (image == null)
            image = GetComponent<RawImage>();
        if (image == null)
        {
            var renderer = GetComponent<Renderer>();
            if (renderer != null)
            {
                // Renderer.material returns a per-object material instance, which OnDestroy
                // destroys.
                material = renderer.material;
            }
        }
        initialized = true;
    }

    public void OnEnable()
    {
        if (!initialized)
            Init();

        if (image == null && material == null)
        {
            Log.WarnNullRef("Resources", "material", this);
            return;
        }

        var assetName = resourcePath;


        // High-res is chosen when forceLowres is false, the extension is not empty and either
        // screen side exceeds maxLowresScreenSize; for example 1920x1080 with the default 1024
        // loads resourcePath + "_x2".
        var isHighres = !forceLowres
                        && (Screen.height > maxLowresScreenSize || Screen.width > maxLowresScreenSize)
                        && !string.IsNullOrEmpty(highresPathExtension);

        Texture texture = null;

        if (isHighres)
        {
            assetName = resourcePath + highresPathExtension;
            texture = (Texture)Resources.Load(assetName);
        }

        // Falls back to the plain path when the high-res asset is missing or was not requested.
        if (texture == null)
        {
            assetName = resourcePath;
            texture = Resources.Load(assetName) as Texture;
        }

        // The count goes up even when no texture was found, which keeps it balanced with the
        // decrement in UnloadTexture.
        if (resourcesLoaded.ContainsKey(resourcePath))
        {
            resourcesLoaded[resourcePath]++;
        }
        else
        {
            resourcesLoaded.Add(resourcePath, 1);
        }
        counted = true;

        if (texture != null)
        {
            if (image != null)
            {
                image.texture = texture;
                image.uvRect = uvRectangle;
            }
            else
            {
                material.mainTexture = texture;
            }
        }
        else
        {
            Log.Error("Resources",
                      ErrorCode.ResourceAssetMissingInLoader,
                      "Texture not found in resources on " + assetName + ".",
                      assetName,
                      gameObject);
        }
    }

    public void OnDisable()
    {
        UnloadTexture();
    }

    public void OnDestroy()
    {
        UnloadTexture();
        if (material != null)
        {
            PoolService.Destroy(material);
            material = null;
        }
    }

    void UnloadTexture()
    {
        if (counted && resourcesLoaded.ContainsKey(resourcePath))
        {
            counted = false;
            resourcesLoaded[resourcePath]--;
            // With two enabled components on one path the count is 2; disabling one leaves 1 and
            // keeps the texture, disabling the second reaches 0 and unloads whatever texture is
            // assigned.
            if (resourcesLoaded[resourcePath] <= 0)
            {
                if (image != null)
                {
                    var mainTexture = image.mainTexture;
                    if (mainTexture != null)
                    {
                        Resources.UnloadAsset(mainTexture);
                    }
                    image.texture = null;
                }
                else if (material != null && material.mainTexture != null)
                {
                    Resources.UnloadAsset(material.mainTexture);
                    material.mainTexture = null;
                }
            }
        }
    }
}
