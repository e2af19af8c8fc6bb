/*
 * Stores string-keyed Unity objects as a serializable list of pairs, so that the inspector can
 * show and edit them. Every lookup scans the list for the first pair with a matching key. Add
 * skips keys that already exist, SetValue changes only existing keys, and enumerating the
 * dictionary yields the keys.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ViewInspectorPair_StringObj
{
    public string key;
    /// <summary>
    /// Object resolves to UnityEngine.Object here, so only Unity objects can be stored.
    /// </summary>
    public Object value;
}
[System.Serializable]
public class SerializeableDictionary : IEnumerable
{
    public List<ViewInspectorPair_StringObj> Table = new List<ViewInspectorPair_StringObj>();
    /// <summary>
    /// value
    /// </summary>
    public Object this[string _key]
    {
        get { return GetValue(_key); }

        set { SetValue(_key, value); }
    }

    /// <summary>
    /// pair 갯수
    /// </summary>
    public int Count { get { return Table.Count; } }

    /// <summary>
    /// A duplicate key is ignored, and the first value is kept.
    /// </summary>
    public void Add(string _key, Object _value)
    {
        if (!ContainKey(_key))

        {
            this.Table.Add(new ViewInspectorPair_StringObj() { key = _key, value = _value });
        }
    }

    public void Add(ViewInspectorPair_StringObj _pair)
    {
        Add(_pair.key, _pair.value);
    }

    public bool ContainKey(string _key)
    {
        if(this.Table.Find(t => t.key.Equals(_key))!=null)
            return true;
        return false;
    }
    public bool Contain(ViewInspectorPair_StringObj _pair)
    {
        return this.Table.IndexOf(_pair) > -1;
    }
    public Object GetValue(string _key)
    {
        if (ContainKey(_key))
            return this.Table.Where(t => t.key.Equals(_key)).ToList()[0].value;

        return null;
    }

    /// <summary>
    /// When the key is missing, this returns false and leaves the out value null.
    /// </summary>
    public bool TryGetValue(string _key, out Object _value)
    {
        _value = null;
        if (ContainKey(_key))
        {
            _value = GetValue(_key);

            return true;
        }

        return false;
    }


    /// <summary>
    /// A missing key is ignored, so the indexer's setter cannot add new pairs.
    /// </summary>
    public void SetValue(string _key, Object _value)
    {
        if (ContainKey(_key))
            this.Table.Find(t => t.key.Equals(_key)).value = _value;
    }

    public IEnumerator GetEnumerator()
    {
        // An empty table yields nothing, so a foreach over an empty dictionary does not run.
        if (Table.Count <= 0) yield break;
        for (int i = 0; i < Table.Count; i++)
            yield return Table[i].key;
    }
}
