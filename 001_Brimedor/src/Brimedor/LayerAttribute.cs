/*
 * Empty Unity PropertyAttribute that carries no data and only marks a field.
 */
using UnityEngine;

namespace Brimedor
{
    public class LayerAttribute: PropertyAttribute
    {
        public LayerAttribute() { }
    }
}
