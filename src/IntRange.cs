using System;

/// <summary>
/// A range of ints, from Min to Max.
/// </summary>
[Serializable]
public class IntRange
{
    public int Min;
    public int Max;
}
