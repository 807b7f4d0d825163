using System;
using System.Collections;
using System.Collections.Generic;

namespace Managers
{
    /// <summary>
    /// A dictionary of downloaded entries together with the time they were last changed, so the
    /// owner can tell how old the cache is. Saved as "data" and "lastModification"
    /// (ManagersHelper.Write/Read).
    /// </summary>
    public class CacheDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        public Dictionary<TKey, TValue> data = new Dictionary<TKey, TValue>();

        /// <summary>
        /// UTC time of the last change made through this class; MinValue for a cache that was never
        /// filled, so it always counts as out of date. Filling "data" directly (as the reader does)
        /// leaves it to the caller.
        /// </summary>
        public DateTime lastModification = DateTime.MinValue;

        public CacheDictionary()
        {
        }

        private void Touch()
        {
            lastModification = DateTime.UtcNow;
        }

        public TValue this[TKey key]
        {
            get { return data[key]; }
            set
            {
                data[key] = value;
                Touch();
            }
        }

        public ICollection<TKey> Keys
        {
            get { return data.Keys; }
        }

        public ICollection<TValue> Values
        {
            get { return data.Values; }
        }

        public int Count
        {
            get { return data.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(TKey key, TValue value)
        {
            data.Add(key, value);
            Touch();
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)data).Add(item);
            Touch();
        }

        public void Clear()
        {
            data.Clear();
            Touch();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)data).Contains(item);
        }

        public bool ContainsKey(TKey key)
        {
            return data.ContainsKey(key);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)data).CopyTo(array, arrayIndex);
        }

        public bool Remove(TKey key)
        {
            if (data.Remove(key))
            {
                Touch();
                return true;
            }
            return false;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            if (((ICollection<KeyValuePair<TKey, TValue>>)data).Remove(item))
            {
                Touch();
                return true;
            }
            return false;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return data.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return data.GetEnumerator();
        }
    }
}
