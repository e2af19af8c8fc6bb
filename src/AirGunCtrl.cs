/*
 * Initialises the pool with the AirGun prefab from Resources, sets this controller and Player on
 * every pooled AirGun, then takes cost, level and cool time from the first one.
 */
using UnityEngine;

public class AirGunCtrl : SkillCtrl 
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Wind/AirGun"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<AirGun>().Ctrl = this;
            pool[i].GetComponent<AirGun>().Player = Player;
        }

        cost = pool[0].GetComponent<AirGun>().nCost;
        level = pool[0].GetComponent<AirGun>().nLevel;
        fCoolTime = pool[0].GetComponent<AirGun>().fCoolTime;
    }
}
