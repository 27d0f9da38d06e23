/*
 * On start, turns clipping on for each child renderer material that has a _ClipPos property and
 * passes the ground point's world position as the clip plane. With no ground point nothing is
 * changed.
 */
using UnityEngine;

public class ClipBelow : MonoBehaviour
{
    public Transform Root;
    public float Offset;
    
    [SerializeField]
    public Transform groundPoint;
    // Use this for initialization
	void Start () 
    {
        foreach (Renderer mtrl in GetComponentsInChildren<Renderer>())
        {
            if (mtrl.material.HasProperty("_ClipPos") && groundPoint!=null )
            {
                mtrl.material.SetFloat("_DoClip", 1);
                mtrl.material.SetVector("_ClipPos", groundPoint.position);
            }
        }
	}
	
}
