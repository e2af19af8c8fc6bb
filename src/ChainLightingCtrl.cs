/*
 * Fills a pool of five ChainLighting instances from the Lighting prefab folder, links each to this
 * controller and Player, and copies cost, level and cooldown from the first instance.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ChainLightingCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/ChainLighting"));

        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].GetComponent<ChainLighting>().Ctrl = this;
            pool[i].GetComponent<ChainLighting>().Player = Player;
        }

        cost = pool[0].GetComponent<ChainLighting>().nCost;
        level = pool[0].GetComponent<ChainLighting>().nLevel;
        fCoolTime = pool[0].GetComponent<ChainLighting>().fCoolTime;
    }
}
