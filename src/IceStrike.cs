/*
 * Summons five ice shards at random spots around the player, each one preceded by a small magic
 * circle, then launches them all in the fire direction. Fire aims, builds the shard pool and the
 * circle pool together on first use, rolls a delay for each slot and stores the normalized
 * direction in dir. SubProc makes two passes over the same shuffled slot order. The first pass
 * places a circle and then a shard at each slot index, and the second launches each shard.
 * CheckDisposePoint ends the skill when all shards are done.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceStrike : SkillBaseCtrl
{
    /// <summary>
    /// Delay in seconds for each slot, reused by both passes in SubProc.
    /// </summary>
    float[] timer = new float[5];

    private Vector2 dir;

    /// <summary>
    /// Pool of magic-circle copies made from the player's MagicCircles[1]. Circle slot i pairs with
    /// shard slot i.
    /// </summary>
    private ObjectPool circles = new ObjectPool();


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
            ChildPool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/Ice"));
            // Initialised inside the ChildPool check, so both pools are built once and together.
            circles.Init(5, move.MagicCircles[1], gameObject);
        }

        for (int i = 0; i < ChildPool.Count; i++)
        {
            timer[i] = Random.Range(0.01f, 0.05f);
        }

        dir = vSkillFireDir.normalized;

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
        while (idx < timer.Length)
        {
            int useidx = liidx[idx];
            yield return new WaitForSeconds(timer[useidx]);


            GameObject go = circles.Alloc(useidx);
            if (go)
            {
                // Heading of the fire direction in 0–360 degrees, mirrored for downward directions
                // because Vector2.Angle is unsigned.
                float angle = vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir);
                float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
                float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
                Vector2 posadd = new Vector2(Random.Range(-1f, 0.8f),
                    Random.Range(-2.26f, 2.26f));
                // Rotates the random offset by the heading, so x runs along the fire direction and
                // y runs across it. Aiming up (angle 90), an offset of (0.5, 1) becomes (-1, 0.5).
                posadd = new Vector2(cos * posadd.x - sin * posadd.y,
                    sin * posadd.x + cos * posadd.y);
                Vector2 playerPos = Player.transform.position;
                Vector3 pos = new Vector3(playerPos.x + posadd.x,
                    playerPos.y + posadd.y, 0f);

                Quaternion rot = transform.rotation;

                go.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                go.transform.position = pos;
                go.transform.rotation = rot;
                go.GetComponent<MagicCircle>().Fire();

                yield return new WaitForSeconds(0.1f);
                // The shard appears 0.1 s after its circle, at the same position and rotation. It
                // stays put until the second pass.
                GameObject obj = ChildPool.Alloc(useidx);
                var follow = obj.GetComponent<IceStrikeChild>();
                follow.SetParentInfo(Player, ChildPool, this, Ctrl);
                follow.CheckDisposeDistance(20f);
                obj.transform.position = pos;
                obj.transform.rotation = rot;
                obj.GetComponent<CustomSoundSource>().Init();
                obj.GetComponent<CustomSoundSource>().StartCheckSFXVolum();
                obj.GetComponent<CustomSoundSource>().Play(0);
            }
            idx++;

        }
        yield return new WaitForSeconds(0.1f);






        idx = 0;
        while (idx < timer.Length)
        {
            int useidx = liidx[idx];
            yield return new WaitForSeconds(timer[useidx]);


            GameObject obj = ChildPool.Get(useidx);
            if (obj)
            {
                obj.GetComponent<CustomSoundSource>().Play(1);
                // Every shard uses the same dir captured in Fire, so they all fly parallel at
                // speed 20.
                obj.GetComponent<LinearMovable>().velocity = (dir * 20f);
            }
            idx++;

        }

        circles.AllFree();

    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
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
