/*
 * Initialises the pool from the WindBlade prefab, links every pooled WindBlade to this controller
 * and Player, then reads cost, level and cool time from instance 0.
 */
using UnityEngine;

public class WindBladeCtrl : SkillCtrl 
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Wind/WindBlade"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<WindBlade>().Ctrl = this;
            pool[i].GetComponent<WindBlade>().Player = Player;
        }

        cost = pool[0].GetComponent<WindBlade>().nCost;
        level = pool[0].GetComponent<WindBlade>().nLevel;
        fCoolTime = pool[0].GetComponent<WindBlade>().fCoolTime;
    }
}
