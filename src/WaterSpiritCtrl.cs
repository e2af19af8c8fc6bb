/*
 * Initialises the pool from the WaterSpirit prefab, sets this controller and Player on each
 * instance, and copies cost, level and cool time from the first.
 */
using UnityEngine;

public class WaterSpiritCtrl : SkillCtrl 
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/WaterSpirit"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<WaterSpirit>().Ctrl = this;
            pool[i].GetComponent<WaterSpirit>().Player = Player;
        }

        cost = pool[0].GetComponent<WaterSpirit>().nCost;
        level = pool[0].GetComponent<WaterSpirit>().nLevel;
        fCoolTime = pool[0].GetComponent<WaterSpirit>().fCoolTime;
    }

    /// <summary>
    /// Always false, so this skill never counts as in use.
    /// </summary>
    public override bool IsUsing()
    {
        return false;
    }
}
