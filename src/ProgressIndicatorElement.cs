/*
 * One browsable node in a progress row. It tints its images by enabled or disabled state, scales
 * up with iTween while active, and can pulse its brightness. Pulsing alternates blinkOut and
 * blinkIn, each starting the other when it finishes. The running one is stored so Blink and
 * StopBlinking can halt it, and shouldBlink restarts pulsing when the object is re-enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressIndicatorElement : MonoBehaviour, IBrowsableElement
{
    [Tooltip("Special object to show or animate when this element become active")]
    public RectTransform ObjectToShowWhenActive;

    [Tooltip("Current element color")]
    public Color Color = new Color(0.9f, 0.8f, 0.7f);

    [Tooltip("Assign here text UI (optional)")]
    public Text CustomText;

    [Tooltip("Image that extends touch area beyond image size")]
    public Image TouchAreaExtension;



    [Tooltip("Color to be set when element is enabled")]
    public Color EnabledColor = new Color(0.9f, 0.8f, 0.7f);

    [Tooltip("Color to be set when element is disabled")]
    public Color DisabledColor = new Color(0.5f, 0.4f, 0.3f);

    [Tooltip("Images, whose color will be changed depending on state (enabled / disabled)")]
    public List<Image> ImageReferences = new List<Image>();



    [HideInInspector]
    public ProgressIndicator ParentIndicator;

    // IBrowsableElement stuff:

    public string CustomTag { get; set; }
    


    private bool isEnabled;
    private IEnumerator blinkCoroutine;
    /// <summary>
    /// Needed because Unity stops coroutines when the object is disabled; OnEnable reads this to
    /// resume.
    /// </summary>
    private bool shouldBlink;



    private void Awake()
    {
        // Starts at 1x scale with the active marker hidden.
        SetActive(false);
        shouldBlink = false;
        Color = EnabledColor;
    }

    IEnumerator blinkIn()
    {
        // Rising at 1.3 per second, brightness goes from 0.3 to 1 in about 0.54 s.
        var currentValue = ImageReferences[0].color.r;
        while (currentValue < 1)
        {
            currentValue += Time.deltaTime * 1.3f;
            for (var index = 0; index < ImageReferences.Count; index++)
            {
                // Grey (v, v, v) with alpha 1 times Color scales the tint's RGB and keeps its
                // alpha.
                ImageReferences[index].color = new Color(currentValue, currentValue, currentValue) * Color;
            }
            yield return null;
        }

        blinkCoroutine = blinkOut();
        StartCoroutine(blinkCoroutine);
    }

    IEnumerator blinkOut()
    {
        // Dims until the first image's red channel reaches 0.3. With Color.r 0.9, that takes about
        // (0.9 - 0.3) / 1.3 ≈ 0.46 s.
        while (ImageReferences[0].color.r > 0.3)
        {
            var currentValue = ImageReferences[0].color.r - Time.deltaTime * 1.3f;
            for (var index = 0; index < ImageReferences.Count; index++)
            {
                ImageReferences[index].color = new Color(currentValue, currentValue, currentValue) * Color;
            }
            yield return null;
        }

        blinkCoroutine = blinkIn();
        StartCoroutine(blinkCoroutine);
    }
    private void UpdateColors()
    {
        for(var i = 0; i < ImageReferences.Count; i++)
        {
            ImageReferences[i].color = Color;
        }
    }
    
    public void SetActive(bool active)
    {
        if(ObjectToShowWhenActive != null)
        {
            ObjectToShowWhenActive.gameObject.SetActive(active);
        }
        // Active elements grow to 1.7x over 0.5 s; inactive ones return to 1x.
        var target = active ? Vector3.one * 1.7f : Vector3.one;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", target, "time", 0.5f, "islocal", true));
        if (TouchAreaExtension)
        {
            TouchAreaExtension.enabled = !active;
        }
    }
    
    #region IBrowsableElement implementation
    public void SetBrowsable(bool enabled)
    {
        isEnabled = enabled;
        if (isEnabled)
        {
            // A running pulse keeps going and multiplies the new Color on its next frame.
            Color = new Color(EnabledColor.r, EnabledColor.g, EnabledColor.b, EnabledColor.a);
        }
        else {
            Color = new Color(DisabledColor.r, DisabledColor.g, DisabledColor.b, DisabledColor.a);
        }

        UpdateColors();
    }

    public bool IsBrowsable()
    {
        return isEnabled;
    }

    public void SetLabel(string text)
    {
        if(CustomText != null)
        {
            CustomText.text = text;
        }
    }





    private void OnEnable()
    {
        if (shouldBlink)
        {
            Blink();
        }
    }

    public void Blink()
    {
        shouldBlink = true;
        // Stopping the current leg first keeps a second Blink call from starting a parallel chain.
        if(blinkCoroutine != null)
        {
            StopCoroutine(blinkCoroutine);
        }

        if(ImageReferences.Count > 0)
        {
            blinkCoroutine = blinkOut();
            StartCoroutine(blinkCoroutine);
        }
    }

    public void StopBlinking()
    {
        shouldBlink = false;
        // Images keep the brightness they had when stopped; colors are not restored.
        if (blinkCoroutine != null)
        {
            StopCoroutine(blinkCoroutine);
        }
    }
    #endregion
}
