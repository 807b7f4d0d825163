using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary that Unity can store in an asset: Unity serializes the two parallel lists, not the
/// dictionary, so OnBeforeSerialize copies the entries into the lists and OnAfterDeserialize
/// builds the entries back from them. Subclass it with fixed types (Unity does not store open
/// generic types).
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    [SerializeField]
    private List<TKey> keys = new List<TKey>();

    [SerializeField]
    private List<TValue> values = new List<TValue>();

    public SerializableDictionary()
    {
    }

    /// <summary>
    /// Copies the entries into the stored lists, in the dictionary's order.
    /// </summary>
    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    /// <summary>
    /// Rebuilds the entries from the stored lists. Lists of different lengths mean a broken asset:
    /// only the pairs both lists hold are taken. A repeated key keeps the last value.
    /// </summary>
    public void OnAfterDeserialize()
    {
        Clear();
        int count = Math.Min(keys.Count, values.Count);
        if (count != keys.Count || count != values.Count)
        {
            Debug.LogErrorFormat("SerializableDictionary: {0} keys but {1} values", keys.Count, values.Count);
        }
        for (int i = 0; i < count; ++i)
        {
            if (keys[i] != null)
            {
                this[keys[i]] = values[i];
            }
        }
    }
}
