/*
 * Fires a fan of up to fifteen BlizardChild projectiles from the player. Each projectile is
 * launched after its own short random delay, in shuffled order. Fire aims the player and the
 * skill, builds the child pool on first use, rolls the delays and pays the MP cost. It then starts
 * SubProc, which launches the projectiles, and CheckDisposePoint, which cleans up. SubProc reads
 * the delays in timer and the direction stored in vSkillFireDir, so Fire must run first.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Blizard : SkillBaseCtrl
{
    /// <summary>
    /// Launch delay in seconds for each pool slot. Its 15 slots match the pool size passed to Init.
    /// </summary>
    float[] timer = new float[15];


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
            ChildPool.Init(15, Resources.Load<GameObject>("Prefabs/Skills/Water/BlizardChild"));
        }

        // Delays are rolled again on every cast, each within 0 to 0.1 s. The loop relies on
        // ChildPool.Count not exceeding the 15 timer slots.
        for (int i = 0; i < ChildPool.Count; i++)
        {
            timer[i] = Random.Range(0f, 0.1f);
        }

        PlayerCtrl.PlayerInfo playerinfo = Player.GetComponent<PlayerCtrl>().info;
        playerinfo.nMP -= (ObscuredInt)(int)nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = (ObscuredBool)false;

        StartCoroutine(SubProc());

        StartCoroutine(CheckDisposePoint());
    }


    IEnumerator SubProc()
    {
        List<int> liidx = new List<int>();
        for (int i = 0; i < timer.Length; i++)
        {
            liidx.Add(i);
        }
        int idx = 0;
        AppData.RandomShuffle.ShuffleList<int>(ref liidx);
        Player.GetComponent<PlayerCtrl>().info.bMove = (ObscuredBool)false;

        while (idx < timer.Length)
        {
            int useidx = liidx[idx];

            yield return new WaitForSeconds(timer[useidx]);
            // The slot number sets the spread angle, -45 + 6·useidx degrees from the aim, so slot
            // 0 goes at -45° and slot 14 at +39°.
            Vector2 dir = (Quaternion.Euler(0, 0, -45 + 6f * useidx) 
                * vSkillFireDir).normalized;

            float angle = 0;
            // Vector2.Angle is unsigned (0 to 180), so downward directions are mirrored to give a
            // 0–360 heading. For example, dir (0,-1) gives 360 - 90 = 270.
            if (dir.y > 0)
            {
                angle = Vector2.Angle(dir, Vector2.right);
            }
            else
            {
                angle = 360 - Vector2.Angle(dir, Vector2.right);
            }

            GameObject go = ChildPool.Alloc(useidx);
            if (go)
            {
                var follow = go.GetComponent<BlizardChild>();
                follow.SetParentInfo(Player, ChildPool, this, Ctrl);
                go.transform.position = transform.position;
                go.transform.rotation = Quaternion.Euler(0, 0, angle);
                go.transform.GetComponent<LinearMovable>().velocity = dir * 20f;
                go.GetComponent<BlizardChild>().CheckDisposeDistance(20f);
            }
            idx++;
        }
    }


    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // Polled once per frame; the pool is freed before the skill is disposed.
            if (IsAllChildDone())
            {
                ChildPool.AllFree();
                SkillDispose();
                break;
            }
            yield return null;

        }
    }


    
}
