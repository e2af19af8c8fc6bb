/*
 * Fills a pool of five FireWall instances from the Fire prefab folder, links each to this
 * controller and Player, and copies cost, level and cooldown from the first instance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FireWallCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireWall"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<FireWall>().Ctrl = this;
            pool[i].GetComponent<FireWall>().Player = Player;
        }

        cost = pool[0].GetComponent<FireWall>().nCost;
        level = pool[0].GetComponent<FireWall>().nLevel;
        fCoolTime = pool[0].GetComponent<FireWall>().fCoolTime;
    }

    /// <summary>
    /// Always reports the skill as not in use.
    /// </summary>
    public override bool IsUsing()
    {
        return false;
    }
}
