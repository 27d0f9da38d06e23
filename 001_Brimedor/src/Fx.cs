/*
 * Base effect whose overridable Pulse hook does nothing here.
 */
using UnityEngine;

public class Fx : MonoBehaviour
{
    public virtual void Pulse()
    {
    }
}
