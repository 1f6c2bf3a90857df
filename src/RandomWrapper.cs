using System;
using System.Collections.Generic;

/// <summary>
/// A seedable random generator of its own, so the galaxy and the generated campaign come out the
/// same for the same seeds without touching UnityEngine.Random's shared state.
/// </summary>
public class RandomWrapper
{
    private System.Random _random = new System.Random();

    public void InitState(int seed)
    {
        _random = new System.Random(seed);
    }

    /// <summary>
    /// An int in [min, max): the upper bound is excluded, as UnityEngine.Random.Range's int form.
    /// An empty range gives min.
    /// </summary>
    public int Range(int min, int max)
    {
        if (max <= min)
        {
            return min;
        }
        return _random.Next(min, max);
    }

    /// <summary>
    /// A float between min and max.
    /// </summary>
    public float Range(float min, float max)
    {
        return min + (float)_random.NextDouble() * (max - min);
    }

    /// <summary>
    /// A random element, or the default for a null or empty list.
    /// </summary>
    public T RandomEntry<T>(List<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[Range(0, list.Count)];
    }
}
