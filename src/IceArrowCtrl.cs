/*
 * Initialises the pool from the IceBow prefab, whose instances carry IceArrow, links each to this
 * controller and Player, and copies cost, level and cool time from instance 0.
 */
using UnityEngine;

public class IceArrowCtrl : SkillCtrl 
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/IceBow"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<IceArrow>().Ctrl = this;
            pool[i].GetComponent<IceArrow>().Player = Player;
        }

        cost = pool[0].GetComponent<IceArrow>().nCost;
        level = pool[0].GetComponent<IceArrow>().nLevel;
        fCoolTime = pool[0].GetComponent<IceArrow>().fCoolTime;
    }
}
