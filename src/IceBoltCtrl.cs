/*
 * Initialises the pool from the IceBolt prefab, sets this controller and Player on every pooled
 * IceBolt, then takes cost, level and cool time from the first.
 */
using UnityEngine;

public class IceBoltCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/IceBolt"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<IceBolt>().Ctrl = this;
            pool[i].GetComponent<IceBolt>().Player = Player;
        }

        cost = pool[0].GetComponent<IceBolt>().nCost;
        level = pool[0].GetComponent<IceBolt>().nLevel;
        fCoolTime = pool[0].GetComponent<IceBolt>().fCoolTime;
    }
}
