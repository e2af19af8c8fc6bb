/*
 * Sprays 15 electric bolts from the player in a fan. Anim aims the player and fades the sprite.
 * After 0.1 s it builds the bolt pool on first use and draws a random delay for each slot. SubProc
 * fires the slots in shuffled order. CheckDisposePoint keeps the skill on the player until every
 * bolt is done, then frees the pool and disposes. MP is paid in Fire.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ElectricShower : SkillBaseCtrl
{
    /// <summary>
    /// Delay in seconds before each pool slot fires, indexed the same way as the pool.
    /// </summary>
    float[] timer = new float[15];
    public override void Fire()
    {

        StartCoroutine(Anim());

        PlayerCtrl.PlayerInfo pinfo = Player.GetComponent<PlayerCtrl>().info;
        pinfo.nMP = pinfo.nMP - nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
    }

    /// <summary>
    /// Fades the sprite from clear to opaque over 0.1 s, then back to clear over 1.5 s.
    /// </summary>
    IEnumerator SprAnim()
    {
        SpriteRenderer spr = transform.Find("spr").gameObject.GetComponent<SpriteRenderer>();
        Color start = new Color(1f, 1f, 1f, 0f);
        Color end = new Color(1f, 1f, 1f, 1f);
        float timer = 0f;
        float mtimer = 0.1f;
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0f;
        mtimer = 1.5f;
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(end, start, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        spr.color = start;
    }

    IEnumerator Anim()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();

        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);

        ctrl.info.vDir = vSkillFireDir;

        ctrl.CalcRotationFromVector(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        StartCoroutine(SprAnim());

        yield return new WaitForSeconds(0.1f);
        
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            // The pool is kept across casts, so only the first cast loads the prefab.
            ChildPool.Init(15, Resources.Load<GameObject>("Prefabs/Skills/Lighting/E"));
        }

        for (int i= 0; i < ChildPool.Count; i++)
        {
            // Each delay is 0 to 0.1 s. SubProc waits them one after another, so all 15 bolts
            // spread over at most 1.5 s.
            timer[i] = Random.Range(0f, 0.1f);
        }
        StartCoroutine(SubProc());

        StartCoroutine(CheckDisposePoint());
    }
    IEnumerator SubProc()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();
        List<int> liidx = new List<int>();
        for (int i = 0; i < timer.Length; i++) { liidx.Add(i); }
        int idx = 0;
        // Shuffling changes which slot fires next, while each slot keeps its own angle and delay.
        AppData.RandomShuffle.ShuffleList<int>(ref liidx);
        Player.GetComponent<PlayerCtrl>().info.bMove = false;
        while (idx < timer.Length)
        {
            
            int useidx = liidx[idx];
            yield return new WaitForSeconds(timer[useidx]);


            // The slot angle is -45 + 6 × slot degrees from the aim: slot 0 is -45 and slot 14 is
            // +39.
            Vector2 dir = (Quaternion.Euler(0f, 0f, -45f + 6f * useidx)* vSkillFireDir).normalized;
            float angle = 0f;


            if (dir.y > 0f)
            {
                angle = Vector2.Angle(dir, Vector2.right);
            }
            else
            {
                angle = 360f - Vector2.Angle(dir, Vector2.right);
            }

            // Allocates the slot that matches the angle. A false result skips that bolt, but the
            // index still advances.
            GameObject alloc = ChildPool.Alloc(useidx);
            if (alloc)
            {
                alloc.GetComponent<CustomSoundSource>().Play(0);
                alloc.GetComponent<ElectricShowerChild>().SetParentInfo(Player, ChildPool, this, Ctrl);

                alloc.transform.rotation = Quaternion.Euler(0f, 0f, angle);
                alloc.transform.position = Player.transform.position;

                // Bolts fly at 20 units per second and end after 20 units.
                alloc.transform.GetComponent<LinearMovable>().velocity = dir * 20f;
                alloc.GetComponent<ElectricShowerChild>().CheckDisposeDistance(20f);
                alloc.GetComponent<ElectricShowerChild>().Init();
            }
            idx++;
        }
    }
    public override IEnumerator CheckDisposePoint()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();
        while (true)
        {
            // Follows the player every frame until all bolts have finished.
            transform.position = Player.transform.position;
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
