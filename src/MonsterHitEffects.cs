/*
 * Plays short hit animations on a list of effect objects chosen by index. Effect starts one
 * coroutine per index that shows the object, plays its "Hit" state and hides it again after that
 * state's length. A repeat call on an index that is still playing stops the old run and starts it
 * over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MonsterHitEffects : MonoBehaviour
{
    [SerializeField]
    private List<GameObject>                            liHits      = new List<GameObject>();
    /// <summary>
    /// Maps an index to its running coroutine. After a run ends, the key stays with a null value,
    /// so later calls take the restart path without stopping anything.
    /// </summary>
    private Dictionary<int, Coroutine>                  dicHitProcs = new Dictionary<int, Coroutine>();



    private void            Start()
    {
        Init();
    }



    public  void            Init()
    {
        for (int i = 0; i < liHits.Count; i++)
        {
            if (liHits[i] != null)
            {
                liHits[i].SetActive(false);
            }
        }

        // With the map empty, the next Effect for any index takes the add path.
        dicHitProcs.Clear();
    }

    public void Effect(int _idx)
    {
        if (!dicHitProcs.ContainsKey(_idx))
        {
            Coroutine proc = StartCoroutine(EffectAnim(_idx));
            dicHitProcs.Add(_idx, proc);
        } else
        {
            Coroutine proc = null;
            if(dicHitProcs.TryGetValue(_idx, out proc))
            {
                if(proc != null)
                {
                    liHits[_idx].SetActive(false);
                    StopCoroutine(proc);
                }

                proc = StartCoroutine(EffectAnim(_idx));
                dicHitProcs[_idx] = proc;
            }
        }
    }

    IEnumerator EffectAnim(int _idx)
    {
        liHits[_idx].SetActive(true);
        liHits[_idx].GetComponent<Animator>().Play("Hit");

        yield return new WaitForSeconds(liHits[_idx].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);

        liHits[_idx].SetActive(false);
        dicHitProcs[_idx] = null;
    }
}
