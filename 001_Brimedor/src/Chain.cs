/*
 * Stretches this object between StartPoint and EndPoint every frame. It sits at their midpoint,
 * rotates along the segment, and scales its X to the segment length. Its texture is tiled by that
 * length so the links keep their size. UpdateStartPoint re-aims the start at the projectile
 * attacker's launch point.
 */
using UnityEngine;

public class Chain : MonoBehaviour
{
    public Transform StartPoint;
    public Transform EndPoint;
    public DefaultProjectile Projectile;

    private Transform myTransform;
    private Material material;
    public float ScaleMultiplier = 1.0f;

    void Awake()
    {
        myTransform = transform;
        // Reading .material gives this renderer its own material copy, and OnDestroy releases that
        // copy.
        material = GetComponent<Renderer>().material;
    }

    public void UpdateStartPoint()
    {
        if(Projectile.Attacker != null)
            StartPoint = Projectile.Attacker.ProjectilePoint;
    }

    // Update is called once per frame
    public void Update () 
    {
	    // Nothing is updated until both ends are assigned.
	    if(StartPoint && EndPoint)
	    {
            TransformHelper.SetXY(myTransform, 0.5f * (StartPoint.position + EndPoint.position));

            Vector2 diff = EndPoint.position - StartPoint.position;
	        myTransform.rotation = Quaternion.Euler(0f, 0f, 90f - Vector2Helper.GetRotation(diff));

            Vector3 localScale = myTransform.localScale;
            localScale.x = diff.magnitude;
            myTransform.localScale = localScale;

	        // Tiling grows with length. Example: a length of 2 with ScaleMultiplier 1.5 gives an X
	        // texture scale of 3 and an offset of -3.
	        material.mainTextureOffset = new Vector2(-localScale.x * ScaleMultiplier, 0);
	        material.mainTextureScale = new Vector2(localScale.x * ScaleMultiplier, 1);
	    }
	}

    public void OnDestroy()
    {
        PoolService.Destroy(material);
    }
}
