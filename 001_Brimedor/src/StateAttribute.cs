/*
 * A Unity property attribute that carries an optional namespace and field name, both null by
 * default.
 */
using UnityEngine;


public class StateAttribute : PropertyAttribute
{
    public StateAttribute(string ns=null, string field=null)
    {
        Namespace = ns;
        Field = field;
    }

    public string Namespace {
        get;
        set;
    }

    public string Field {
        get;
        set;
    }
}
