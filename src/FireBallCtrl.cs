/*
 * Fills a pool of five FireBall instances from the Fire prefab folder, links each to this
 * controller and Player, and copies cost, level and cooldown from the first pooled instance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FireBallCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireBall"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<FireBall>().Ctrl = this;
            pool[i].GetComponent<FireBall>().Player = Player;
        }

        cost = pool[0].GetComponent<FireBall>().nCost;
        level = pool[0].GetComponent<FireBall>().nLevel;
        fCoolTime = pool[0].GetComponent<FireBall>().fCoolTime;
    }
}
