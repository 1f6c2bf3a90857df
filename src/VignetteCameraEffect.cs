using UnityEngine;

/// <summary>
/// Hit / low-health vignette of the game camera. intensity (0 = off, 1 = full) is pushed every
/// frame to the vignette material and to the global shader property _VignetteIntensity.
/// </summary>
public class VignetteCameraEffect : MonoBehaviour
{
    [Range(0f, 1f)]
    public float intensity;
    public Color color = new Color(0.6f, 0f, 0f, 1f);
    [Tooltip("Optional material of the vignette overlay (uses _Intensity and _Color)")]
    public Material vignetteMaterial;

    void LateUpdate()
    {
        float value = Mathf.Clamp01(intensity);
        if (vignetteMaterial != null)
        {
            vignetteMaterial.SetFloat("_Intensity", value);
            vignetteMaterial.SetColor("_Color", color);
        }
        Shader.SetGlobalFloat("_VignetteIntensity", value);
    }
}
