/*
 * Each frame, also in the editor, copies the parent's world position onto the child if both
 * references are set, or its local position values when isGlobal is off.
 */
using UnityEngine;

[ExecuteInEditMode]
public class InheritPosition : MonoBehaviour
{
    [SerializeField]
    private Transform child;
    [SerializeField]
    private Transform parent;
    [SerializeField]
    private bool isGlobal;

    public Transform Parent { get { return parent; } set { parent = value; } }
    public Transform Child { get { return child; } set { child = value; } }
    public void Update()
	{
		if (Child != null && Parent != null)
		{
			if (isGlobal)
			{
				Child.position = Parent.position;
			}
			else
			{
				Child.localPosition = Parent.localPosition;
			}
		}
	}
}
