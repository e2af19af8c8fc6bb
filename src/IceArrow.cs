/*
 * Shows an aiming sprite one unit ahead of the player and fires four IceArrowChild projectiles
 * from it, one every 0.3 s. Fire places and aims the skill, builds the pool on first use and pays
 * MP. Update keeps the skill in front of the player every frame, so each arrow uses the aim at its
 * own launch time. CheckDisposePoint ends the skill once all arrows are done.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceArrow : SkillBaseCtrl
{
    public override void Fire()
    {
        var move = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = move.info.vMoveDir;
        vSkillFireDir = move.GetSkillDir(vSkillFireDir);
        move.info.vDir = vSkillFireDir;
        move.CalcRotationFromVector(vSkillFireDir);

        Vector3 v = vSkillFireDir.normalized * 1f;
        // The offset is normalized to exactly one unit, so a fire direction of (3,4) puts the
        // skill at player + (0.6, 0.8).
        transform.position = Player.transform.position + v;
        transform.rotation = GetSkillRotation();

        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(4, Resources.Load<GameObject>("Prefabs/Skills/Water/IceArrow"));
        }

        PlayerCtrl.PlayerInfo playerinfo = Player.GetComponent<PlayerCtrl>().info;
        playerinfo.nMP -= (ObscuredInt)(int)nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = (ObscuredBool)false;

        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }

    private void Update()
    {
        var move = Player.GetComponent<PlayerCtrl>();
        // Re-aims from the previous fire direction, not the move direction, and keeps the player
        // facing it.
        vSkillFireDir = move.GetSkillDir(vSkillFireDir);
        move.info.vDir = vSkillFireDir;
        move.CalcRotationFromVector(vSkillFireDir);

        Vector3 v = vSkillFireDir.normalized * 1f;
        transform.position = Player.transform.position + v;
        transform.rotation = GetSkillRotation();
    }


    IEnumerator Anim()
    {
        float timer = 0;
        float mtimer = 0.15f;
        var cir = GetComponent<SpriteRenderer>();

        Color cs = new Color(1, 1, 1, 0);

        Color ce = Color.white;
        // Fades the sprite in over 0.15 s before the first arrow.
        while(timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            cir.color = Color.Lerp(cs, ce , timer/ mtimer);
        }
        cir.color = ce;

        // Each arrow has a 0.15 s wait before it and another after it, so launches are 0.3 s
        // apart.
        for(int i = 0 ; i < ChildPool.Count ; i++)
        {
            yield return new WaitForSeconds(0.15f);
            Vector2 dir = vSkillFireDir;
            GameObject go = ChildPool.Alloc(i);
            if(go)
            {
                SoundManager.Instance.Play("sfx_skill_water_ice_arrow_01");
                var follow = go.GetComponent<IceArrowChild>();
                follow.SetParentInfo(Player, ChildPool, this, Ctrl);
                go.transform.position = transform.position;
                go.transform.rotation = transform.rotation;
                go.GetComponent<LinearMovable>().velocity = dir * 30.5f;
                go.GetComponent<IceArrowChild>().CheckDisposeDistance(20f);
            }
            yield return new WaitForSeconds(0.15f);
        }
        yield return null;


        // Hides the aiming sprite after the last arrow.
        cir.color = cs;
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
