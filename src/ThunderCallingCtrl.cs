/*
 * Initialises the pool from the ThunderCalling prefab, sets this controller and Player on every
 * pooled instance, then reads cost, level and cool time from the first.
 */
using UnityEngine;

public class ThunderCallingCtrl : SkillCtrl 
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/ThunderCalling"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<ThunderCalling>().Ctrl = this;
            pool[i].GetComponent<ThunderCalling>().Player = Player;
        }

        cost = pool[0].GetComponent<ThunderCalling>().nCost;
        level = pool[0].GetComponent<ThunderCalling>().nLevel;
        fCoolTime = pool[0].GetComponent<ThunderCalling>().fCoolTime;
    }
}
