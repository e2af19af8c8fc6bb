/*
 * Initialises the pool from the FrostField prefab, gives every pooled FrostField this controller
 * and Player, then reads level, cost and cool time from the first instance.
 */
using UnityEngine;

public class FrostFieldCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/FrostField"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<FrostField>().Ctrl = this;
            pool[i].GetComponent<FrostField>().Player = Player;

            
        }
        level = pool[0].GetComponent<FrostField>().nLevel;
        cost = pool[0].GetComponent<FrostField>().nCost;
        fCoolTime = pool[0].GetComponent<FrostField>().fCoolTime;
    }
}
