/*
 * Fills a pool of five ElectricShower instances from the Lighting prefab folder, links each to
 * this controller and Player, and copies cost, level and cooldown from the first pooled instance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ElectricShowerCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/ElectricShower"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<ElectricShower>().Ctrl = this;
            pool[i].GetComponent<ElectricShower>().Player = Player;
        }

        cost = pool[0].GetComponent<ElectricShower>().nCost;
        level = pool[0].GetComponent<ElectricShower>().nLevel;
        fCoolTime = pool[0].GetComponent<ElectricShower>().fCoolTime;
    }
}
