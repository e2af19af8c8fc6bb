/*
 * Initialises the pool from the LightingBall prefab, links every pooled LightingBall to this
 * controller and Player, then copies cost, level and cool time from the first one.
 */
using UnityEngine;

public class LightingBallCtrl : SkillCtrl 
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Lighting/LightingBall"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<LightingBall>().Ctrl = this;
            pool[i].GetComponent<LightingBall>().Player = Player;
        }

        cost = pool[0].GetComponent<LightingBall>().nCost;
        level = pool[0].GetComponent<LightingBall>().nLevel;
        fCoolTime = pool[0].GetComponent<LightingBall>().fCoolTime;
    }

}
