/*
 * Keeps a list of GameObjects, each with an in-use flag, so objects can be reused instead of being
 * created again. Alloc marks the first free entry as used and activates it, and Free or AllFree
 * clear the flags and deactivate the objects. Entries can be cloned from a prefab at once or
 * across several frames, or taken from existing objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : IEnumerable, System.IDisposable
{
    public class PoolContent
    {
        public bool bIsUse;
        public GameObject gobjContent;
    }

    private List<PoolContent> liPool = new List<PoolContent>();

    private GameObject gobjOri;

    public int Count { get { return liPool.Count; } }

    public void Dispose()
    {
        for (int i = 0; i < liPool.Count; ++i)
        {
            UnityEngine.Object.Destroy(liPool[i].gobjContent);
        }
    }

    /// <summary>
    /// Appends clones to any entries already in the pool rather than replacing them, and every
    /// clone starts inactive and free.
    /// </summary>
    public void Init(int _count, GameObject _ori, GameObject _parent = null)
    {
        gobjOri = _ori;

        for (int i = 0; i < _count; i++)
        {
            GameObject generated = UnityEngine.Object.Instantiate(gobjOri);
            generated.SetActive(false);
            PoolContent pc = new PoolContent();
            pc.bIsUse = false;
            pc.gobjContent = generated;
            if( _parent != null)
            {
                generated.transform.SetParent(_parent.transform);
            }
            liPool.Add(pc);
        }
    }

    /// <summary>
    /// The given objects are adopted without copying, replacing any previous entries, and the first
    /// one is recorded as the original.
    /// </summary>
    public void Init(GameObject[] _array)
    {
        gobjOri = _array[0];
        if (liPool.Count > 0)
        {
            liPool.Clear();
        }
        
        for (int i = 0; i < _array.Length; i++)
        {
            _array[i].SetActive(false);
            PoolContent pc = new PoolContent();
            pc.bIsUse = false;
            pc.gobjContent = _array[i];
            liPool.Add(pc);
        }

    }

    public IEnumerator InitAsync(int _count, int _partion, GameObject _ori, System.Action _after = null, GameObject _parent = null)
    {
        if(_count < _partion)
        {
            yield break;
        }

        // Creates _partion objects per frame: for 10 objects in batches of 4, loop is 2 and
        // reminer is 2, so three frames create 4, 4 and 2, and then _after runs.
        int loop = _count / _partion;
        int reminer = _count % _partion;
        gobjOri = _ori;

        for (int j = 0; j < loop + (reminer > 0 ? 1 : 0); j++)
        {
            for (int i = 0; i < (j < loop ? _partion : reminer); i++)
            {
                GameObject generated = UnityEngine.Object.Instantiate(gobjOri);
                generated.SetActive(false);
                PoolContent pc = new PoolContent();
                pc.bIsUse = false;
                pc.gobjContent = generated;
                if (_parent != null)
                {
                    generated.transform.SetParent(_parent.transform);
                }
                liPool.Add(pc);
            }

            yield return null;
        }

        _after?.Invoke();

    }


    public void AddRange(PoolContent[] _array)
    {
        if(gobjOri == null)
        {
            gobjOri = _array[0].gobjContent;
        }
        liPool.AddRange(_array);
    }


    /// <summary>
    /// Scans from the start and hands out the first free entry, so low indices are reused first,
    /// and it returns null when every entry is in use.
    /// </summary>
    public GameObject Alloc()
    {
        for(int i=0; i<liPool.Count; ++i)
        {
            PoolContent pc = liPool[i];
            if(!pc.bIsUse)
            {
                liPool[i].bIsUse = true;
                pc.gobjContent.SetActive(true);

                return pc.gobjContent;
            }
        }

        return null;
    }

    /// <summary>
    /// Reserves one specific slot and returns null if it is already taken; an index outside the
    /// list throws.
    /// </summary>
    public GameObject Alloc(int i)
    {
        PoolContent pc = liPool[i];
        if (!pc.bIsUse)
        {
            liPool[i].bIsUse = true;
            pc.gobjContent.SetActive(true);

            return pc.gobjContent;
        }
        return null;
    }

    public GameObject Get(int _idx)
    {
        return liPool[_idx].gobjContent;
    }

    public void Free(int _idx)
    {
        if( _idx != -1)
        {
            liPool[_idx].bIsUse = false;
            liPool[_idx].gobjContent.SetActive(false);
        }
    }

    /// <summary>
    /// An object that is not in the pool leaves idx at -1, which Free(int) ignores.
    /// </summary>
    public void Free(GameObject _obj)
    {
        int idx = -1;
        for(int i=0; i<liPool.Count; i++)
        {
            if (liPool[i].gobjContent.Equals(_obj))
            {
                idx = i;
                break;
            }
        }

        Free(idx);
    }

    public void AllFree()
    {
        for (int i = 0; i < liPool.Count; i++)
        {
            if(IsActive(i))
            {
                liPool[i].bIsUse = false;
            }

            if (liPool[i].gobjContent != null)
            {
                liPool[i].gobjContent.SetActive(false);
            }
        }
    }

    /// <summary>
    /// An empty pool makes both this check and IsAllNoneUsed return true, since 0 &gt;= 0.
    /// </summary>
    public bool IsAllUsed()
    {
        return liPool.FindAll(cont => cont.bIsUse == true).Count >= liPool.Count;
    }

    public bool IsAllNoneUsed()
    {
        return liPool.FindAll(cont => cont.bIsUse == false).Count >= liPool.Count;
    }

    public int GetUsingCount()
    {
        return liPool.FindAll(cont => cont.bIsUse == true).Count;
    }

    public int GetNoneUsingCount()
    {
        return liPool.FindAll(cont => cont.bIsUse == false).Count;
    }

    public int IndexOf(GameObject _obj)
    {
        return liPool.FindIndex(p => p.gobjContent.Equals(_obj));
    }


    /// <summary>
    /// Enumeration yields only the objects in use, while the indexer returns any entry regardless
    /// of its flag.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        if(liPool.Count <= 0)
        {
            yield break;
        }

        for (int i = 0; i < liPool.Count; ++i)
        {
            if (liPool[i].bIsUse)
            {
                yield return liPool[i].gobjContent;
            }
        }
    }

    public GameObject this[int _idx]
    {
        get
        {
            return Get(_idx);
        }
    }

    public bool IsActive(int _idx)
    {
        return liPool[_idx].bIsUse;
    }
}
