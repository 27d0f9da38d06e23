/*
 * Abstract base for ability descriptors; every concrete subclass must report its logic Type.
 */
using Brimedor;

[System.Serializable]
public abstract class AbilityDesc : Desc
{
    public abstract System.Type Logic { get; }
}
