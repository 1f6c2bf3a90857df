/*
 * A list config whose entries each hold one color, keyed by ColorIds.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorSpecs : IListItem<ColorIds>
{
    public Color color;
}

public class ColorConfig : ListConfig<ColorSpecs, ColorIds>
{
}
