/*
 * Fills a pool of five FireExplosion instances from the Fire prefab folder, links each to this
 * controller and Player, and copies cost, level and cooldown from the first instance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FireExplosionCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireExplosion"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<FireExplosion>().Ctrl = this;
            pool[i].GetComponent<FireExplosion>().Player = Player;
        }

        cost = pool[0].GetComponent<FireExplosion>().nCost;
        level = pool[0].GetComponent<FireExplosion>().nLevel;
        fCoolTime = pool[0].GetComponent<FireExplosion>().fCoolTime;
    }

    /// <summary>
    /// Always reports the skill as not in use.
    /// </summary>
    public override bool IsUsing()
    {
        return false;
    }
}
