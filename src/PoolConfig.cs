/*
 * A list config of entries keyed by PoolIds, with no fields of their own.
 */
using System;
using UnityEngine;

[Serializable]
public class PoolSpecs : IListItem<PoolIds>
{
}

public class PoolConfig : ListConfig<PoolSpecs, PoolIds>
{
}
