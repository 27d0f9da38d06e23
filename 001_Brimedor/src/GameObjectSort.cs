/*
 * Component whose virtual Sort reorders the given GameObject list in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectSort : MonoBehaviour
{

    public virtual void Sort(List<GameObject> list)
    {
        list.Sort();
    }
}
