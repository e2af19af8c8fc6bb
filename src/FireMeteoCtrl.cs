/*
 * Fills a pool of five instances from the Fire folder, links each to this controller and Player,
 * and copies cost, level and cooldown from the first.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FireMeteoCtrl : SkillCtrl
{
    public override void Init()
    {
        // The prefab loaded is Meteo, and it must carry a FireMeteo component.
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/Meteo"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<FireMeteo>().Ctrl = this;
            pool[i].GetComponent<FireMeteo>().Player = Player;
        }

        cost = pool[0].GetComponent<FireMeteo>().nCost;
        level = pool[0].GetComponent<FireMeteo>().nLevel;
        fCoolTime = pool[0].GetComponent<FireMeteo>().fCoolTime;
    }
}
