/*
 * Fades a full-screen black image in or out over fadeDuration seconds, each as a coroutine the
 * caller can yield on. Hiding ends fully black, then runs a garbage collection and waits for
 * unused assets to unload; showing fades back to clear and deactivates the overlay.
 */
using UnityEngine;
using System.Collections;
using Brimedor;
using UnityEngine.UI;
using System;

public class FadeToBlack : Singleton<FadeToBlack>
{
    [SerializeField]
    private float fadeDuration;
    [SerializeField]
    private GameObject blackScreen;
    [SerializeField]
    private Image blackScreenImage;

    protected override void Initialize()
    {
        blackScreenImage.color = Color.clear;
        blackScreen.SetActive(false);
    }

    public Coroutine HideGame()
    {
        return StartCoroutine(DoHideGame());
    }

    public Coroutine ShowGame()
    {
        return StartCoroutine(DoShowGame());
    }

    IEnumerator DoHideGame()
    {
        blackScreen.SetActive(true);
        blackScreenImage.color = Color.clear;
        float startTime = Time.time;
        float endTime = startTime + fadeDuration;

        // With fadeDuration 0 the loop never runs, so nothing divides by zero and the colour jumps
        // straight to its end value.
        while (Time.time < endTime)
        {
            // Alpha grows linearly: with fadeDuration 0.5, 0.25 s in gives 0.5.
            float alpha = (Time.time - startTime) / fadeDuration;
            blackScreenImage.color = new Color(0, 0, 0, alpha);

            yield return null;
        }

        blackScreenImage.color = Color.black;

        GC.Collect();
        AsyncOperation unload = Resources.UnloadUnusedAssets();
        // Yielding on the returned Coroutine therefore also waits for the unload.
        while (!unload.isDone)
        {
            yield return null;
        }
        yield return null;
    }

    IEnumerator DoShowGame()
    {
        blackScreen.SetActive(true);
        blackScreenImage.color = Color.black;
        float startTime = Time.time;
        float endTime = startTime + fadeDuration;

        while (Time.time < endTime)
        {
            float alpha = 1 - (Time.time - startTime) / fadeDuration;
            blackScreenImage.color = new Color(0, 0, 0, alpha);

            yield return null;
        }

        blackScreenImage.color = Color.clear;
        blackScreen.SetActive(false);

        yield return null;
    }
}
