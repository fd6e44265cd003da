/*
 * Generic ordered-dictionary contract that joins the non-generic IOrderedDictionary with
 * IDictionary, making Add return the new entry's index and adding a typed Insert and a typed
 * positional indexer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ExcelDiffTool
{
    //*****************************************************************************
    // インデックスからも参照できるIDictionaryインタフェース定義
    //*****************************************************************************
    public interface IOrderedDictionary<TKey, TValue> : IOrderedDictionary, IDictionary<TKey, TValue>
    {
        new int Add(TKey key, TValue value);
        void Insert(int index, TKey key, TValue value);
        new TValue this[int index] { get; set; }
    }
}
