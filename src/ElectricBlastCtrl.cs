/*
 * Fills a pool of five ElectricBlast instances from the Lighting prefab folder, links each to this
 * controller and Player, and copies cost, level and cooldown from the first instance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ElectricBlastCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/ElectricBlast"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<ElectricBlast>().Ctrl = this;
            pool[i].GetComponent<ElectricBlast>().Player = Player;
        }

        cost = pool[0].GetComponent<ElectricBlast>().nCost;
        level = pool[0].GetComponent<ElectricBlast>().nLevel;
        fCoolTime = pool[0].GetComponent<ElectricBlast>().fCoolTime;
    }
}
