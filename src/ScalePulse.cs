/*
 * Pulses a UI element: each frame it scales it around its starting scale on a sine wave. When an
 * Image or Text is present, it also fades the alpha on a second sine set by alpha, alphaSpeed and
 * alphaOffset.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScalePulse : MonoBehaviour
{
    public float amount;
    public float alpha;
    public float alphaSpeed;
    public float alphaOffset;

    Image _image;
    Text _text;
    Color _color;

    Vector3 originalScale;

    void Start()
    {
        originalScale = this.transform.localScale;

        _image = GetComponent<Image>();
        _text = GetComponent<Text>();

        if (_image)
        {
            _color = _image.color;
        }
        // If both components exist, the Text colour is the one used for both.
        if (_text)
        {
            _color = _text.color;
        }
    }

    void Update()
    {
        // Scale swings by up to amount/(2π) around 1, e.g. amount 0.5 gives roughly 0.92 to 1.08.
        float pulseFactor = 1 + Mathf.Sin(Time.time * 5f) / (2 * Mathf.PI) * amount;

        this.transform.localScale = originalScale * pulseFactor;

        if (_image || _text)
        {
            // Alpha dips from 1 down to 1 - alpha, e.g. alpha 0.5 ranges between 0.5 and 1.
            _color.a = (1 - Mathf.Abs(Mathf.Sin(Time.time * alphaSpeed + alphaOffset) * alpha));

            if (_image)
            {
                _image.color = _color;
            }
            if (_text)
            {
                _text.color = _color;
            }
        }
    }
}
