/*
 * Initialises the pool from the WaterBoom prefab, assigns this controller and Player to every
 * pooled WaterBoom, then takes cost, level and cool time from the first.
 */
using UnityEngine;

public class WaterBoomCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/WaterBoom"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<WaterBoom>().Ctrl = this;
            pool[i].GetComponent<WaterBoom>().Player = Player;
        }

        cost = pool[0].GetComponent<WaterBoom>().nCost;
        level = pool[0].GetComponent<WaterBoom>().nLevel;
        fCoolTime = pool[0].GetComponent<WaterBoom>().fCoolTime;
    }
}
