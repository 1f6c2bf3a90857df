/*
 * Floats a text with constant acceleration and a random sideways drift chosen once in Start, then
 * deactivates its GameObject once its lifetime is over. reset restarts the clock and the vertical
 * speed so the text can run again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextFloatFade : MonoBehaviour, IResetable {
    public Text text;
    public float velocity, gravity, life, maxVariation;

    private float _time;
    private Vector3 _variation;
    /// <summary>
    /// Current vertical speed; it stays zero until reset copies velocity into it.
    /// </summary>
    private float _velocity;

    // Use this for initialization
    private void Start () {
        // Drift is on x and z only, each drawn from minus to plus maxVariation, in units per
        // second.
        _variation = new Vector3(Random.Range (-maxVariation, maxVariation), 0, Random.Range (-maxVariation, maxVariation));
    }

    // Update is called once per frame
    private void Update () {
        _time += Time.deltaTime;

        // With velocity 2 and gravity -4, the upward motion stops after 0.5 s and then reverses.
        _velocity += this.gravity * Time.deltaTime;

        this.transform.position = new Vector3(
            this.transform.position.x + this._variation.x * Time.deltaTime,
            this.transform.position.y + Time.deltaTime * _velocity,
            this.transform.position.z + this._variation.z * Time.deltaTime
            );

        Vector3 scale = this.transform.localScale;
        scale.x = 1;
        scale.y = 1;
        scale.z = 1;
        this.transform.localScale = scale;

        if (scale.x < 0.1f || _time > this.life)
        {
            gameObject.SetActive(false);
        }
    }

    public void reset()
    {
        _time = 0;
        _velocity = this.velocity;
    }
}
