/*
 * Draws a flat circle of Radius on a LineRenderer that it adds at Start, using 48 segments whose
 * last point repeats the first. Update rebuilds the positions only when Radius has moved more than
 * 0.01 since the last rebuild. Colour and Thickness are pushed every frame. OnEnable and OnDisable
 * switch the renderer with the component.
 */
using UnityEngine;

public class ProceduralRing : MonoBehaviour
{
    private LineRenderer lineRenderer;
    private const int outlineQuality = 48;

    [Tooltip("Radius used e.g. in animations, the 'base' radius")]
    public float ReferenceRadius = 1f;
    [Tooltip("Current radius of ring")]
    public float Radius = 1f;
    [Tooltip("Current thickness of ring")]
    public float Thickness = 0.1f;
    [Tooltip("Current color of ring")]
    public Color Color = Color.white;

    /// <summary>
    /// Radius the positions were last rebuilt for by Update. Start does not set it, so the first
    /// Update rebuilds the ring once unless Radius is within 0.01 of 0.1.
    /// </summary>
    float prevRadius = 0.1f;

    void OnEnable()
    {
        LineRenderer lr = GetComponent<LineRenderer>();
        if (lr != null)
        {
            lr.enabled = true;
        }
    }

    void OnDisable()
    {
        LineRenderer lr = GetComponent<LineRenderer>();
        if (lr != null)
        {
            lr.enabled = false;
        }
    }

    void Start()
    {
        lineRenderer = this.gameObject.AddComponent<LineRenderer>();
        // One extra point, so point 48 at angle 2π lands on point 0 and closes the circle.
        lineRenderer.numPositions = outlineQuality + 1;


        for (int i = 0; i < outlineQuality + 1; i++)
        {
            // Sine for x and cosine for z start the ring at +z, e.g. i = 12 is a quarter turn and
            // gives (1, 0, 0) * Radius.
            float angle = (i / (float)outlineQuality) * Mathf.PI * 2f;

            float x = Mathf.Sin(angle);
            float z = Mathf.Cos(angle);

            lineRenderer.SetPosition(i, new Vector3(x, 0, z) * Radius);
        }


        lineRenderer.material = new Material(Shader.Find("Unlit/ColorOnly"));
        lineRenderer.material.SetColor("_Color", Color);
        lineRenderer.widthMultiplier = 0.1f;

        lineRenderer.useWorldSpace = false;

        // Centres the ring on its parent.
        this.transform.localPosition = new Vector3(0,0,0);
    }

    private void Update()
    {
        // The threshold avoids resetting all 49 positions for tiny radius changes.
        if (Mathf.Abs(Radius - prevRadius) > 0.01)
        {
            prevRadius = Radius;

            for (int i = 0; i < outlineQuality + 1; i++)
            {
                float angle = (i / (float)outlineQuality) * Mathf.PI * 2f;

                float x = Mathf.Sin(angle);
                float z = Mathf.Cos(angle);

                lineRenderer.SetPosition(i, new Vector3(x, 0, z) * Radius);
            }
        }


        lineRenderer.material.SetColor("_Color", Color);
        lineRenderer.widthMultiplier = Thickness;

    }

    public void updateRadius(float value)
    {
        Radius = value;
    }
}
