/*
 * Initialises the pool from the Blizard prefab, links each pooled Blizard to this controller and
 * Player, then reads level, cost and cool time from instance 0.
 */
using UnityEngine;

public class BlizardCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/Blizard"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<Blizard>().Ctrl = this;
            pool[i].GetComponent<Blizard>().Player = Player;
        }


        level = pool[0].GetComponent<Blizard>().nLevel;
        cost = pool[0].GetComponent<Blizard>().nCost;
        fCoolTime = pool[0].GetComponent<Blizard>().fCoolTime;
    }
}
