/*
 * On Awake, logs a deprecation error naming the object, then gives its renderer a cached material
 * loaded from the Textures folder by the serialized texture name. Offset and tiling are each
 * applied only when non-zero, through the renderer's material property, which Unity turns into a
 * per-renderer copy. Finally the component passes itself to PoolService.Destroy.
 */
using Brimedor;
using UnityEngine;
using UnityEngine.Serialization;

public class SetMaterial : MonoBehaviour
{
	[SerializeField]
	[TextureNameField]
    [FormerlySerializedAs("Texture")]
    private string texture;

    [FormerlySerializedAs("Renderer")]
    [SerializeField]
    private Renderer materialRenderer;

    [FormerlySerializedAs("Offset")]
    [SerializeField]
    private Vector2 offset = Vector2.zero;

    [SerializeField]
    [FormerlySerializedAs("Tiling")]
    private Vector2 tiling = Vector2.zero;

    public Material Material { get { return this.materialRenderer.sharedMaterial; } }

    [JetBrains.Annotations.UsedImplicitly]
    void Awake()
    {
        Log.Error("Deprecated", ErrorCode.None, "SetMaterial script is deprecated, but is used in " + this.transform.name, this);

        this.materialRenderer.sharedMaterial = MaterialCache.GetMaterial("Textures/" + texture, this);

        if (offset != Vector2.zero)
        {
            this.materialRenderer.material.mainTextureOffset = offset;
        }

        if (tiling != Vector2.zero)
        {
            this.materialRenderer.material.mainTextureScale = tiling;
        }
        PoolService.Destroy(this);
    }
}
