/*
 * Fires three WaterBallChild projectiles at once in a narrow fan from the player. The skill is
 * disposed only after all of them have finished. Fire aims, builds the pool of three on first use,
 * launches every child in the same frame and pays MP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterBall : SkillBaseCtrl
{
    public override void Fire()
    {
        var move = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = move.info.vMoveDir;
        vSkillFireDir = move.GetSkillDir(vSkillFireDir);
        move.info.vDir = vSkillFireDir;
        move.CalcRotationFromVector(vSkillFireDir);        
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();


        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(3, Resources.Load<GameObject>("Prefabs/Skills/Water/WaterBallChild"));


        }
        for (int i = 0 ; i < ChildPool.Count ; i++)
        {
            GameObject go = ChildPool.Alloc();

            if (go)
            {
                var follow = go.GetComponent<WaterBallChild>();
                follow.SetParentInfo(Player, ChildPool, this, Ctrl);
                go.transform.position = transform.position;
                go.transform.rotation = Quaternion.Euler(0, 0, 0);
                // Child i is turned -15 + 15·i degrees from the aim, so the three children go at
                // -15°, 0° and +15°.
                Vector2 dir = (Quaternion.Euler(0, 0, -15 + 15f * i) * vSkillFireDir).normalized;
                // Children move at speed 30 along the normalized direction, with a dispose
                // distance of 20.
                go.GetComponent<LinearMovable>().velocity = dir * 30f;
                go.GetComponent<WaterBallChild>().CheckDisposeDistance(20f);
            }
            
        }

        var playerinfo = Player.GetComponent<PlayerCtrl>().info;

        playerinfo.nMP -= (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)(int)nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = (CodeStage.AntiCheat.ObscuredTypes.ObscuredBool)false;

        StartCoroutine(CheckDisposePoint());
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // Polled each frame until IsAllChildDone reports true. The pool is freed before the
            // skill is disposed.
            if(IsAllChildDone())
            {
                ChildPool.AllFree();
                SkillDispose();
                break;
            }
            yield return null;
        }
    }
}
