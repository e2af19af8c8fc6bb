/*
 * Fills the pool with BasicAttack instances from one fixed Common prefab, sized by
 * AppData.nMaxBasicAttackCount, and links each to this controller and Player, so Player must be
 * set first.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BaseAttackCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init((int)AppData.nMaxBasicAttackCount, Resources.Load<GameObject>("Prefabs/Skills/Common/BasicAttack"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<BasicAttack>().Ctrl = this;
            pool[i].GetComponent<BasicAttack>().Player = Player;
        }

        // Stats are copied from the first pooled instance.
        cost = pool[0].GetComponent<BasicAttack>().nCost;
        level = pool[0].GetComponent<BasicAttack>().nLevel;
        fCoolTime = pool[0].GetComponent<BasicAttack>().fCoolTime;
    }
}
