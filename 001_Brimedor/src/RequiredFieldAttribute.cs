/*
 * Property attribute that holds no data; only its presence on a field matters.
 */
using UnityEngine;

public class RequiredFieldAttribute : PropertyAttribute
{
    public RequiredFieldAttribute()
    {

    }
}
