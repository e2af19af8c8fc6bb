/*
 * Initialises the pool from the WaterShield prefab, gives each instance this controller and
 * Player, and reads cost, level and cool time from instance 0.
 */
using UnityEngine;

public class WaterShieldCtrl : SkillCtrl 
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/WaterShield"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<WaterShield>().Ctrl = this;
            pool[i].GetComponent<WaterShield>().Player = Player;
        }

        cost = pool[0].GetComponent<WaterShield>().nCost;
        level = pool[0].GetComponent<WaterShield>().nLevel;
        fCoolTime = pool[0].GetComponent<WaterShield>().fCoolTime;
    }

    /// <summary>
    /// Always false, so this skill never reports itself as in use.
    /// </summary>
    public override bool IsUsing()
    {
        return false;
    }
}
