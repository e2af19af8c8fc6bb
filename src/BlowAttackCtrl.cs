/*
 * Initialises the pool from the BlowAttack prefab, assigns this controller and Player to each
 * pooled instance, and copies cost, level and cool time from the first. Player must be set before
 * Init.
 */
using UnityEngine;

public class BlowAttackCtrl : SkillCtrl 
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Wind/BlowAttack"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<BlowAttack>().Ctrl = this;
            pool[i].GetComponent<BlowAttack>().Player = Player;
        }

        cost = pool[0].GetComponent<BlowAttack>().nCost;
        level = pool[0].GetComponent<BlowAttack>().nLevel;
        fCoolTime = pool[0].GetComponent<BlowAttack>().fCoolTime;
    }
}
