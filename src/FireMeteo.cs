/*
 * Launches seven fireballs in a 90-degree fan around the aim direction. Fire aims, builds the pool
 * on first use, resets child rotations, draws a 0 to 0.5 s delay for each slot and pays MP.
 * SubProc fires the slots in shuffled order from the skill origin. CheckDisposePoint frees the
 * pool and disposes once every child reports done.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class FireMeteo : SkillBaseCtrl
{
    /// <summary>
    /// Delay for each slot, indexed the same way as the 7-slot pool.
    /// </summary>
    float[] timer = new float[7];
    public override void Fire()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();

        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);

        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(7, Resources.Load<GameObject>("Prefabs/Skills/Fire/M"));
        }
        for (int i=0; i < ChildPool.Count; i++)
        {
            ChildPool.Get(i).transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            timer[i] = Random.Range(0f, 0.5f);
         }

        PlayerCtrl.PlayerInfo pinfo = Player.GetComponent<PlayerCtrl>().info;
        pinfo.nMP = pinfo.nMP - nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(SubProc());

        StartCoroutine(CheckDisposePoint());
    }
    IEnumerator SubProc()
    {
        List<int> liidx = new List<int>();
        for (int i =0; i < timer.Length; i++) { liidx.Add(i); }
        int idx = 0;
        AppData.RandomShuffle.ShuffleList<int>(ref liidx);
        Player.GetComponent<PlayerCtrl>().info.bMove = false;
        // The delays are waited one after another, so the volley spans at most 3.5 s.
        while (idx < timer.Length)
        {
            int useidx = liidx[idx];
            yield return new WaitForSeconds(timer[useidx]);
            GameObject alloc = ChildPool.Alloc();

            if (alloc)
            {
                // Direction comes from the slot index, not from the allocated object: slot 0 is
                // -45 degrees, slot 3 is straight ahead and slot 6 is +45.
                Vector2 dir = (Quaternion.Euler(0f, 0f, -45f + 15f * useidx) * vSkillFireDir).normalized;
                alloc.GetComponent<MeteoChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                alloc.transform.position = transform.position;
                // 30 units per second, ended after 20 units.
                alloc.GetComponent<LinearMovable>().velocity = dir * 30f;
                alloc.GetComponent<MeteoChild>().CheckDisposeDistance(20f);
            }
            idx++;
        }
    }
    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            if (IsAllChildDone())
            {
                ChildPool.AllFree();
                SkillDispose();
            }
            yield return null;
        }
    }
}
