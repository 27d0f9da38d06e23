/*
 * Component with no members; it only marks the GameObject it is attached to.
 */
using UnityEngine;

public class RaycastEnabled : MonoBehaviour
{

}
