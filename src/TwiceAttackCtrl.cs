/*
 * Builds this controller's pool of TwiceAttack instances from the Common prefab named by strUsed
 * and links each instance to this controller and Player, so both must be set before Init runs.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class TwiceAttackCtrl : SkillCtrl
{
    public override void Init()
    {
        if (string.IsNullOrEmpty(strUsed))
            throw new System.Exception("Empty Skill Name!");

        pool.Init((int)AppData.nMaxBasicAttackCount, Resources.Load<GameObject>($"Prefabs/Skills/Common/{strUsed}"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<TwiceAttack>().Ctrl = this;
            pool[i].GetComponent<TwiceAttack>().Player = Player;
        }

        // Cost, level and cooldown come from the first instance only, so the pool must not be
        // empty.
        cost = pool[0].GetComponent<TwiceAttack>().nCost;
        level = pool[0].GetComponent<TwiceAttack>().nLevel;
        fCoolTime = pool[0].GetComponent<TwiceAttack>().fCoolTime;
    }
}
