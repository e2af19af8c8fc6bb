/*
 * Fills a pool of five MoonBlade instances from the Common prefab folder, links each to this
 * controller and Player, and copies cost, level and cooldown from the first pooled instance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class MoonBladeCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Common/MoonBlade"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<MoonBlade>().Ctrl = this;
            pool[i].GetComponent<MoonBlade>().Player = Player;
        }

        cost = pool[0].GetComponent<MoonBlade>().nCost;
        level = pool[0].GetComponent<MoonBlade>().nLevel;
        fCoolTime = pool[0].GetComponent<MoonBlade>().fCoolTime;
    }
}
