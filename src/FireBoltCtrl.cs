/*
 * Fills a pool of five FireBolt instances from the Fire prefab folder, links each to this
 * controller and Player, and copies cost, level and cooldown from the first pooled instance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FireBoltCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireBolt"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<FireBolt>().Ctrl = this;
            pool[i].GetComponent<FireBolt>().Player = Player;
        }

        cost = pool[0].GetComponent<FireBolt>().nCost;
        level = pool[0].GetComponent<FireBolt>().nLevel;
        fCoolTime = pool[0].GetComponent<FireBolt>().fCoolTime;
    }
}
