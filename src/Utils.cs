using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Shared helpers, and the extension methods used without a using directive.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Segments of the circles drawn with getCirclePoints by default.
    /// </summary>
    public const int NB_POINT_CIRCLE = 36;

    private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// A frame-rate independent lerp factor from unscaled time: 1 per frame at 60 frames per
    /// second, so it keeps easing while the game is paused.
    /// </summary>
    public static float UnscaledDeltaLerp
    {
        get { return Time.unscaledDeltaTime * 60f; }
    }

    /// <summary>
    /// Seconds since 1970-01-01 UTC by the system clock.
    /// </summary>
    public static double getSystemTimestamp()
    {
        return (DateTime.UtcNow - _epoch).TotalSeconds;
    }

    /// <summary>
    /// The number with a comma between thousands, e.g. 12345 gives "12,345".
    /// </summary>
    public static string formatThousands(long value)
    {
        return value.ToString("#,0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Rounds to the nearest multiple of step, e.g. (2.46, 0.1) gives 2.5 and (2.46, 1) gives 2.
    /// A step of zero or less leaves the value as it is.
    /// </summary>
    public static float roundFloat(float value, float step)
    {
        if (step <= 0f)
        {
            return value;
        }
        return (float)Math.Round(Math.Round(value / step) * step, 4);
    }

    /// <summary>
    /// Maps value from [inMin, inMax] onto [outMin, outMax] linearly, e.g. 1 in [0, 2] onto [7, 12.3]
    /// gives 9.65. An empty input range gives outMin.
    /// </summary>
    public static float ScaleValue(float value, float inMin, float inMax, float outMin, float outMax)
    {
        if (inMax == inMin)
        {
            return outMin;
        }
        return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
    }

    /// <summary>
    /// segments + 1 points round center in the horizontal plane, the last repeating the first so a
    /// line renderer closes the circle.
    /// </summary>
    public static Vector3[] getCirclePoints(Vector3 center, float radius, int segments)
    {
        if (segments < 1)
        {
            segments = 1;
        }
        Vector3[] points = new Vector3[segments + 1];
        for (int i = 0; i <= segments; i++)
        {
            float angle = (i % segments) * Mathf.PI * 2f / segments;
            points[i] = center + new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
        }
        return points;
    }

    public static bool isInArray<T>(T value, T[] array)
    {
        return array != null && Array.IndexOf(array, value) >= 0;
    }

    public static bool isHealthTypeInArray(HealthType type, HealthType[] types)
    {
        return isInArray(type, types);
    }

    /// <summary>
    /// Destroys every child of the object (at the end of the frame).
    /// </summary>
    public static void RemoveChildren(GameObject parent)
    {
        for (int i = parent.transform.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(parent.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Adds a non-positional AudioSource with the clip and mixer group to the object, not playing.
    /// </summary>
    public static AudioSource add2DAudioSource(GameObject target, AudioMixerGroup group, AudioClip clip, bool loop)
    {
        AudioSource source = target.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.outputAudioMixerGroup = group;
        return source;
    }

    /// <summary>
    /// A random element (UnityEngine.Random), or the default for a null or empty array.
    /// </summary>
    public static T randomFromArray<T>(this T[] array)
    {
        if (array == null || array.Length == 0)
        {
            return default(T);
        }
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    /// <summary>
    /// A random element (UnityEngine.Random), or the default for a null or empty list.
    /// </summary>
    public static T RandomEntry<T>(this List<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static void SetLayerRecursively(this GameObject target, int layer)
    {
        target.layer = layer;
        for (int i = 0; i < target.transform.childCount; i++)
        {
            target.transform.GetChild(i).gameObject.SetLayerRecursively(layer);
        }
    }

    /// <summary>
    /// The ground-plane vector (x, 0, y).
    /// </summary>
    public static Vector3 v2To3(this Vector2 v)
    {
        return new Vector3(v.x, 0f, v.y);
    }

    /// <summary>
    /// The ground-plane part (x, z).
    /// </summary>
    public static Vector2 v3To2(this Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }
}
