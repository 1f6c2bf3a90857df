using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component that holds the specs of one kind (weapons, enemies, sounds...) keyed by an id
/// enum. The first instance to wake is the static instance that the static look-ups read, and it
/// is kept across scene loads; later copies leave it in place. It also pools copies of the
/// prefabs that the specs' resourcePath names, under one container object per id enum.
/// </summary>
public abstract class ListConfig<TSpecs, TIds> : MonoBehaviour where TSpecs : IListItem<TIds>
{
    public static ListConfig<TSpecs, TIds> instance;

    public TSpecs[] specs;

    /// <summary>
    /// Pooled copies by id. A copy is free while it is inactive; an id without an entry has no
    /// pool.
    /// </summary>
    [NonSerialized]
    protected Dictionary<TIds, GameObject[]> pool = new Dictionary<TIds, GameObject[]>();

    [NonSerialized]
    private GameObject _poolContainer;

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Only a root object can be kept across loads; a config under another object shares
            // its parent's lifetime.
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
    }

    /// <summary>
    /// The first spec with that id, or null when there is none.
    /// </summary>
    public static TSpecs getSpecs(TIds id)
    {
        TSpecs[] list = getSpecsList();
        for (int i = 0; i < list.Length; i++)
        {
            if (list[i] != null && EqualityComparer<TIds>.Default.Equals(list[i].id, id))
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The specs of the instance in their inspector order; empty (and logged) when no config of
    /// this kind has woken.
    /// </summary>
    public static TSpecs[] getSpecsList()
    {
        if (instance == null)
        {
            Debug.LogError("No " + typeof(TSpecs).Name + " config (ListConfig<" + typeof(TSpecs).Name + ", " + typeof(TIds).Name + ">) is loaded");
            return new TSpecs[0];
        }
        return instance.specs ?? new TSpecs[0];
    }

    /// <summary>
    /// Creates poolSize inactive copies for each spec whose id is in ids (every spec when ids is
    /// null). Ids already pooled keep their pool. A spec with an empty resourcePath (e.g. a melee
    /// weapon) or a path that loads nothing gets an empty pool, from which getFromPool returns null.
    /// </summary>
    public static void createPools(TIds[] ids)
    {
        if (instance == null)
        {
            Debug.LogError("No " + typeof(TSpecs).Name + " config to create pools from");
            return;
        }
        instance.buildPools(ids);
    }

    /// <summary>
    /// Hands out a free copy of the id, switched on and reset; when all are in use the pool grows by one.
    /// Returns null when the id has no pool (not among the ids given to createPools) or no prefab.
    /// </summary>
    public static GameObject getFromPool(TIds id)
    {
        if (instance == null)
        {
            return null;
        }
        return instance.takeFromPool(id);
    }

    /// <summary>
    /// Destroys the pool container with the copies still under it and forgets every pool.
    /// </summary>
    public static void clearPools()
    {
        if (instance == null)
        {
            return;
        }
        instance.destroyPools();
    }

    private void buildPools(TIds[] ids)
    {
        if (_poolContainer == null)
        {
            // The container went with the scene it was in, and the pooled copies with it.
            pool.Clear();
        }
        if (specs == null)
        {
            return;
        }
        foreach (TSpecs spec in specs)
        {
            if (spec == null || pool.ContainsKey(spec.id) || (ids != null && Array.IndexOf(ids, spec.id) < 0))
            {
                continue;
            }
            GameObject prefab = loadPrefab(spec, true);
            GameObject[] copies = new GameObject[prefab == null ? 0 : Mathf.Max(0, spec.poolSize)];
            for (int i = 0; i < copies.Length; i++)
            {
                copies[i] = createCopy(prefab);
            }
            pool[spec.id] = copies;
        }
    }

    private GameObject takeFromPool(TIds id)
    {
        GameObject[] copies;
        if (!pool.TryGetValue(id, out copies))
        {
            return null;
        }
        for (int i = 0; i < copies.Length; i++)
        {
            if (copies[i] == null)
            {
                // Destroyed while out of the pool: its place gets a new copy.
                GameObject prefab = loadPrefab(getSpecs(id), false);
                if (prefab == null)
                {
                    return null;
                }
                copies[i] = createCopy(prefab);
            }
            if (!copies[i].activeSelf)
            {
                copies[i].SetActive(true);
                resetCopy(copies[i]);
                return copies[i];
            }
        }
        GameObject source = loadPrefab(getSpecs(id), false);
        if (source == null)
        {
            return null;
        }
        GameObject added = createCopy(source);
        Array.Resize(ref copies, copies.Length + 1);
        copies[copies.Length - 1] = added;
        pool[id] = copies;
        added.SetActive(true);
        return added;
    }

    /// <summary>
    /// A copy handed out again starts from its initial state (a killed enemy at full health).
    /// </summary>
    private static void resetCopy(GameObject copy)
    {
        foreach (IResetable resetable in copy.GetComponentsInChildren<IResetable>())
        {
            resetable.reset();
        }
    }

    private void destroyPools()
    {
        if (_poolContainer != null)
        {
            Destroy(_poolContainer);
        }
        _poolContainer = null;
        pool.Clear();
    }

    /// <summary>
    /// An inactive copy under the container "PoolContainer_" + the id enum's name (e.g.
    /// PoolContainer_PoolIds, where BulletPatternShootAction returns its bullets).
    /// </summary>
    private GameObject createCopy(GameObject prefab)
    {
        if (_poolContainer == null)
        {
            _poolContainer = new GameObject("PoolContainer_" + typeof(TIds).Name);
        }
        GameObject copy = Instantiate(prefab, _poolContainer.transform) as GameObject;
        copy.SetActive(false);
        return copy;
    }

    private static GameObject loadPrefab(TSpecs spec, bool logMissing)
    {
        if (spec == null || string.IsNullOrEmpty(spec.resourcePath))
        {
            return null;
        }
        GameObject prefab = Resources.Load(spec.resourcePath) as GameObject;
        if (prefab == null && logMissing)
        {
            Debug.LogWarning(typeof(TSpecs).Name + " " + spec.id + ": no prefab at Resources path '" + spec.resourcePath + "'");
        }
        return prefab;
    }
}
