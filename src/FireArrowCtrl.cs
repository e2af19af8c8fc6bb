/*
 * Fills a pool of five instances from the Fire folder, links each to this controller and Player,
 * and copies cost, level and cooldown from the first.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FireArrowCtrl : SkillCtrl
{
    public override void Init()
    {
        // The prefab loaded is FireBow, and it must carry a FireArrow component for the lookups
        // below.
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireBow"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<FireArrow>().Ctrl = this;
            pool[i].GetComponent<FireArrow>().Player = Player;
        }

        cost = pool[0].GetComponent<FireArrow>().nCost;
        level = pool[0].GetComponent<FireArrow>().nLevel;
        fCoolTime = pool[0].GetComponent<FireArrow>().fCoolTime;
    }
}
