/*
 * Keeps one pooled Blink instance, linked to this controller and Player, and copies its cost,
 * level and cooldown into this controller; Player must be set before Init.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class BlinkCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(1, Resources.Load<GameObject>("Prefabs/Skills/Common/Blink"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<Blink>().Ctrl = this;
            pool[i].GetComponent<Blink>().Player = Player;
        }

        cost = pool[0].GetComponent<Blink>().nCost;
        level = pool[0].GetComponent<Blink>().nLevel;
        fCoolTime = pool[0].GetComponent<Blink>().fCoolTime;
    }
}
