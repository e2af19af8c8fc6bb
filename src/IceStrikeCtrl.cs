/*
 * Initialises the pool from the IceStrike prefab, assigns this controller and Player to each
 * pooled instance, and reads cost, level and cool time from instance 0.
 */
using UnityEngine;

public class IceStrikeCtrl : SkillCtrl 
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/IceStrike"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<IceStrike>().Ctrl = this;
            pool[i].GetComponent<IceStrike>().Player = Player;
        }

        cost = pool[0].GetComponent<IceStrike>().nCost;
        level = pool[0].GetComponent<IceStrike>().nLevel;
        fCoolTime = pool[0].GetComponent<IceStrike>().fCoolTime;
    }
}
