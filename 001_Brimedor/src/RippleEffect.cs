/*
 * Each frame colors the sprite from the gradient at twice the fraction of elapsed seconds (3.3 s
 * gives 0.6).
 */
using UnityEngine;


public class RippleEffect : MonoBehaviour {
    [SerializeField] private SpriteRenderer sprite;
    [SerializeField] private Gradient gradient;

    public void Update() {
        float value = Time.time;
        value = (value - (int) value)*2;
        sprite.color = gradient.Evaluate(value);
    }
}
