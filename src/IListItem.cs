using System;

/// <summary>
/// Base of every spec row that a ListConfig holds (a class despite the I- prefix, because the rows
/// inherit its fields): the id the row is found by, its name (also the key of tokens and store
/// items), the Resources path of its prefab and the number of copies to pool.
/// </summary>
[Serializable]
public abstract class IListItem<TId>
{
    public TId id;
    public string name;
    public string resourcePath;
    public int poolSize;
}
