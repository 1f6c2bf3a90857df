/*
 * Dictionary wrapper that never throws on a missing key. Reading an absent key returns default(V),
 * and setting a key adds it or overwrites the existing value.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmartDictionary<K,V>
{
    Dictionary<K, V> internalDictionary = new Dictionary<K, V>();

    public V this[K key]
    {
        get
        {
            if (internalDictionary.ContainsKey(key))
            {
                return internalDictionary[key];
            }
            else
            {
                // This is null for reference types and zero for numeric types, so a stored default
                // cannot be told apart from a missing key.
                return default(V);
            }
        }
        set
        {
            if (internalDictionary.ContainsKey(key))
            {
                internalDictionary[key] = value;
            }
            else
            {
                internalDictionary.Add(key, value);
            }
        }
    }

}
