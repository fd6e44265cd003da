/*
 * Keeps a dictionary's entries in the order they were added. A key list holds the order and a
 * Dictionary holds the values, and every change updates both, so positions and keys stay in step.
 * The explicit implementations route the generic and non-generic interfaces through the same
 * members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace ExcelDiffTool
{
    //*****************************************************************************
    // 追加順を保持する IOrderedDictionary の実装 (キーのリスト + Dictionary)
    //*****************************************************************************
    public class OrderedDictionary<TKey, TValue> : IOrderedDictionary<TKey, TValue>
    {
        /// <summary>
        /// Count, positions and enumeration order all come from this list.
        /// </summary>
        private List<TKey> keys = new List<TKey>();
        private Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public int Count
        {
            get { return this.keys.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public ICollection<TKey> Keys
        {
            // A read-only view of the live list, which follows later changes.
            get { return this.keys.AsReadOnly(); }
        }

        public ICollection<TValue> Values
        {
            // A copy, so later changes are not reflected in it.
            get { return this.keys.Select(a => this.dictionary[a]).ToList(); }
        }

        public TValue this[int index]
        {
            // Looks up the key at that position; an index out of range throws from the list.
            get { return this.dictionary[this.keys[index]]; }
            set { this.dictionary[this.keys[index]] = value; }
        }

        public TValue this[TKey key]
        {
            get { return this.dictionary[key]; }
            set
            {
                // A new key is added at the end; an existing key keeps its place and gets the new
                // value.
                if (!this.dictionary.ContainsKey(key)) this.keys.Add(key);
                this.dictionary[key] = value;
            }
        }

        public int Add(TKey key, TValue value)
        {
            // A duplicate key throws here, before the list is touched.
            this.dictionary.Add(key, value);
            this.keys.Add(key);
            // The new entry's position: adding a fourth entry returns 3.
            return this.keys.Count - 1;
        }

        public void Insert(int index, TKey key, TValue value)
        {
            this.dictionary.Add(key, value);
            this.keys.Insert(index, key);
        }

        public int IndexOfKey(TKey key)
        {
            // A linear search of the list; -1 when the key is absent.
            return this.keys.IndexOf(key);
        }

        public bool ContainsKey(TKey key)
        {
            return this.dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return this.dictionary.TryGetValue(key, out value);
        }

        public bool Remove(TKey key)
        {
            // False when the key is absent; otherwise the list is searched to remove the key as
            // well.
            return this.dictionary.Remove(key) && this.keys.Remove(key);
        }

        public void RemoveAt(int index)
        {
            this.dictionary.Remove(this.keys[index]);
            this.keys.RemoveAt(index);
        }

        public void Clear()
        {
            this.dictionary.Clear();
            this.keys.Clear();
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Yields entries in insertion order; changing the collection while enumerating throws
            // from the list's enumerator.
            return this.keys.Select(a => new KeyValuePair<TKey, TValue>(a, this.dictionary[a])).GetEnumerator();
        }

        #region explicit interface implementations
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value) { this.Add(key, value); }
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) { this.Add(item.Key, item.Value); }
        /// <summary>
        /// True only when the key is present with an equal value.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)this.dictionary).Contains(item); }
        /// <summary>
        /// Removes the entry only when both key and value match.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)this).Contains(item) && this.Remove(item.Key); }
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) { foreach (var a in this) array[arrayIndex++] = a; }

        object IOrderedDictionary.this[int index] { get { return this[index]; } set { this[index] = (TValue)value; } }
        void IOrderedDictionary.Insert(int index, object key, object value) { this.Insert(index, (TKey)key, (TValue)value); }
        IDictionaryEnumerator IOrderedDictionary.GetEnumerator() { return ((IDictionary)this).GetEnumerator(); }

        object IDictionary.this[object key] { get { return this[(TKey)key]; } set { this[(TKey)key] = (TValue)value; } }
        ICollection IDictionary.Keys { get { return this.keys.AsReadOnly(); } }
        ICollection IDictionary.Values { get { return (ICollection)this.Values; } }
        bool IDictionary.IsFixedSize { get { return false; } }
        void IDictionary.Add(object key, object value) { this.Add((TKey)key, (TValue)value); }
        /// <summary>
        /// A key of another type gives false rather than a cast error.
        /// </summary>
        bool IDictionary.Contains(object key) { return key is TKey && this.ContainsKey((TKey)key); }
        void IDictionary.Remove(object key) { if (key is TKey) this.Remove((TKey)key); }
        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            // Copying into the non-generic ordered dictionary gives an IDictionaryEnumerator in
            // the same order; it enumerates a snapshot.
            var list = new System.Collections.Specialized.OrderedDictionary();
            foreach (var a in this) list.Add(a.Key, a.Value);
            return list.GetEnumerator();
        }

        object ICollection.SyncRoot { get { return ((ICollection)this.dictionary).SyncRoot; } }
        bool ICollection.IsSynchronized { get { return false; } }
        void ICollection.CopyTo(Array array, int index) { foreach (var a in this) array.SetValue(a, index++); }

        IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }
        #endregion
    }
}
