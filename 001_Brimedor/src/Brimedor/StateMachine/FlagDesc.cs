/*
 * An empty asset type whose instances serve as flags, compared by reference.
 */
using UnityEngine;

namespace Brimedor.StateMachine
{
    public class FlagDesc : ScriptableObject
    {

    }
}
