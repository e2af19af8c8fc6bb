/*
 * Fills the pool with EnergyBalt instances from a fixed Common prefab, sized by
 * AppData.nMaxBasicAttackCount, links each to this controller and Player, and copies the first
 * instance's cost, level and cooldown.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class EnergyBaltCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init((int)AppData.nMaxBasicAttackCount, Resources.Load<GameObject>("Prefabs/Skills/Common/EnergyBalt"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<EnergyBalt>().Ctrl = this;
            pool[i].GetComponent<EnergyBalt>().Player = Player;
        }

        cost = pool[0].GetComponent<EnergyBalt>().nCost;
        level = pool[0].GetComponent<EnergyBalt>().nLevel;
        fCoolTime = pool[0].GetComponent<EnergyBalt>().fCoolTime;
    }
}
