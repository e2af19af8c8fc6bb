/*
 * Initialises the pool with the Accelerate prefab from Resources, gives each pooled instance this
 * controller and Player, and copies cost, level and cool time from instance 0.
 */
using UnityEngine;

public class AccelerateCtrl : SkillCtrl
{
    public override void Init()
    {
        pool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Wind/Accelerate"), null);

        for (int i = 0; i < pool.Count; ++i)
        {
            pool[i].GetComponent<Accelerate>().Ctrl = this;
            pool[i].GetComponent<Accelerate>().Player = Player;
        }

        cost = pool[0].GetComponent<Accelerate>().nCost;
        level = pool[0].GetComponent<Accelerate>().nLevel;
        fCoolTime = pool[0].GetComponent<Accelerate>().fCoolTime;
    }

    /// <summary>
    /// Always false, so this skill never reports itself as in use.
    /// </summary>
    public override bool IsUsing()
    {
        return false;
    }
}
