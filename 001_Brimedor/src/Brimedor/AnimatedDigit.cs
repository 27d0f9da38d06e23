/*
 * Shows a number as a row of pooled digit images that drift, scale and fade over time. Setting
 * Number splits the value into digits with Extensions.FindDigits, returns the previous digit
 * objects to the pool and takes one pooled image per digit under content. Setting Position starts
 * the animation: it records the start time, picks a random horizontal velocity and reads a size
 * factor for the current number. Update then drives height, scale and alpha from curves over a
 * clock normalised by fadeTime. Number must be set before Position, because Position evaluates
 * scaleFactor with the current Number.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor
{
    public class AnimatedDigit : BehaviourExt
    {
        [NonSerialized]
        Color color;
        float startTime;
        [SerializeField]
        Vector2 randomVelocityX;
        [SerializeField]
        AnimationCurve scale;
        [SerializeField, Tooltip("X axis is the Number, Y axis is the scale multiplied with the animation scale")]
        AnimationCurve scaleFactor;
        [SerializeField]
        float fadeTime = 1;
        [SerializeField]
        AnimationCurve alpha;
        /// <summary>
        /// Scales only the random horizontal speed, and is read only when Position is set, so
        /// change it before assigning Position.
        /// </summary>
        [NonSerialized]
        float velocityMultiplier = 1;
        [SerializeField]        
        AnimationCurve verticalSpeed;
        [SerializeField]
        Image background;
        [SerializeField]
        float backgroundAlphaMultiplier = 0.4f;

        [SerializeField]
        Transform content;
        [SerializeField] List<GameObject> digitPrefabs;

        Vector3 velocity;

        #region properties
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public float VelocityMultiplier
        {
            get { return velocityMultiplier; }
            set { velocityMultiplier = value; }
        }

        int number;
        float factor;
        /// <summary>
        /// Reused buffer of the current number's digits; it is cleared on every Number assignment.
        /// </summary>
        readonly List<int> digits = new List<int>();
        /// <summary>
        /// Remembers which digit each pooled instance shows, so it can be returned to the pool of
        /// the prefab it came from.
        /// </summary>
        List<DigitPrefab> digitObjects = new List<DigitPrefab>();

        public int Number
        {
            get { return number; }
            set
            {
                number = value;

                digits.Clear();
                Extensions.FindDigits(number, digits);

                for (int i = 0; i < digitObjects.Count; i++)
                {
                    DigitPrefab digitPrefab = digitObjects[i];
                    // The digit value is the index into digitPrefabs, both here and when fetching,
                    // so digitPrefabs needs an entry for every digit value that can occur.
                    PoolService.Put(digitPrefabs[digitPrefab.Digit], digitPrefab.GameObject);
                }
                digitObjects.Clear();

                for (int i = 0; i < digits.Count; i++)
                {
                    int digit = digits[i];
                    GameObject gameObject = PoolService.Get(digitPrefabs[digit], content);
                    Image image = gameObject.GetComponent<Image>();

                    // Copies this object's layer so the digits are drawn by the same cameras as
                    // the rest of the effect.
                    gameObject.layer = GameObject.layer;

                    digitObjects.Add(new DigitPrefab { Digit = digit, GameObject = gameObject, Image = image });
                }
            }
        }

        public Vector3 Position
        {
            set
            {
                startTime = UnityEngine.Time.time;
                // Example: if scaleFactor gives 1.5 for this number and scale(0) is 0.8, the
                // starting localScale is 1.2 on every axis.
                factor = scaleFactor.Evaluate(Number);
                // Only X is random here; Update overwrites Y every frame from verticalSpeed.
                velocity = new Vector3(UnityEngine.Random.Range(randomVelocityX.x, randomVelocityX.y) * VelocityMultiplier,
                                         0);
                Transform.localScale = Vector3.one * scale.Evaluate(0) * factor;
                Transform.position = value;
            }
        }

        public float FadeTime
        {
            get { return fadeTime; }
        }
        #endregion

        [UsedImplicitly]
        public void Update()
        {
            float time = UnityEngine.Time.time - startTime;
            // Example: with fadeTime 2 and 1 s elapsed, t is 0.5; once elapsed time passes
            // fadeTime, t stays at 1 and every curve holds its end value.
            float t = time/fadeTime;
            t = Mathf.Clamp01(t);

            velocity.y = verticalSpeed.Evaluate(t);

            Transform.position += velocity * UnityEngine.Time.deltaTime;
            Transform.localScale = Vector3.one * scale.Evaluate(t) * factor;

            float val = alpha.Evaluate(t);
            // Keeps the RGB of Color and takes only the alpha from the curve.
            Color newColor = new Color(Color.r, Color.g, Color.b, val);

            for (int i = 0; i < digitObjects.Count; i++)
            {
                DigitPrefab digitPrefab = digitObjects[i];
                digitPrefab.Image.color = newColor;
            }

            if (background != null)
            {
                // Background alpha follows the digits at a fraction, e.g. curve 1 × 0.4 gives 0.4.
                newColor.a *= backgroundAlphaMultiplier;
                background.color = newColor;
            }
        }
    }
}

/// <summary>
/// Caches the Image with its instance and digit, so Update tints digits without calling
/// GetComponent every frame.
/// </summary>
public struct DigitPrefab
{
    GameObject gameObject;
    int digit;
    Image image;

    #region properties
    public GameObject GameObject
    {
        get { return gameObject; }
        set { gameObject = value; }
    }

    public int Digit
    {
        get { return digit; }
        set { digit = value; }
    }

    public Image Image
    {
        get { return image; }
        set { image = value; }
    }
    #endregion
}
