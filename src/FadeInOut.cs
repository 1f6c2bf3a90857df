/*
 * Fades a black Image. On start it clears from opaque, and Fade darkens it to opaque, runs a mid
 * action, then clears it again, running an end action partway. A shared fading flag makes
 * overlapping fades queue, and unscaled time keeps them running while time is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class FadeInOut : MonoBehaviour {

    private bool fading = false;

    private Image image;

    // Use this for initialization
    void Start() {
        image = GetComponent<Image>();
        image.color = new Color(0f, 0f, 0f, 1f);
        StartCoroutine(FadeIn());
    }

    IEnumerator FadeIn() {
        image.color = new Color(0f, 0f, 0f, 1f);
        yield return null;
        yield return null;

        while (image.color.a > 0.0f) {
            // Alpha falls by 3 per unscaled second, so the opening fade takes about a third of a
            // second.
            image.color = new Color(0f, 0f, 0f, image.color.a - Time.unscaledDeltaTime * 3f);
            yield return null;
        }
        image.color = new Color(0f, 0f, 0f, 0f);
    }

    public void Fade(float fadeTime, Action midFadeAction, Action endFadeAction, MonoBehaviour couroutineInvoker = null) {
        if (couroutineInvoker != null) {
            couroutineInvoker.StartCoroutine(FadeRoutine(fadeTime, midFadeAction, endFadeAction));
        }
        else {
            StartCoroutine(FadeRoutine(fadeTime, midFadeAction, endFadeAction));
        }
    }

    IEnumerator FadeRoutine(float fadeTime, Action midFadeAction, Action endFadeAction) {
        while (fading) {
            yield return null;
        }

        fading = true;
        while (image.color.a < 1.0f) {
            // Each frame adds unscaled delta over fadeTime, so a fadeTime of 0.5 reaches opaque in
            // about half a second.
            image.color = new Color(0f, 0f, 0f, image.color.a + Time.unscaledDeltaTime / fadeTime);
            yield return null;
        }

        image.color = new Color(0f, 0f, 0f, 1f);
        yield return null;

        if (midFadeAction != null) {
            midFadeAction();
        }
        yield return null;
        yield return null;

        while (image.color.a > 0.0f) {
            image.color = new Color(0f, 0f, 0f, image.color.a - Time.unscaledDeltaTime / fadeTime);
            // The end action runs once, on the first frame alpha dips below half, and is then
            // nulled so later frames skip it.
            if (image.color.a < 0.5 && endFadeAction != null) {
                endFadeAction();
                endFadeAction = null;
            }
            yield return null;
        }
        image.color = new Color(0f, 0f, 0f, 0f);
        fading = false;
    }
}
