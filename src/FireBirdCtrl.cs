/*
 * Fills a pool of five FireBird instances from the Fire prefab folder, links each to this
 * controller and Player, and copies cost, level and cooldown from the first pooled instance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FireBirdCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireBird"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<FireBird>().Ctrl = this;
            pool[i].GetComponent<FireBird>().Player = Player;
        }

        cost = pool[0].GetComponent<FireBird>().nCost;
        level = pool[0].GetComponent<FireBird>().nLevel;
        fCoolTime = pool[0].GetComponent<FireBird>().fCoolTime;
    }
}
