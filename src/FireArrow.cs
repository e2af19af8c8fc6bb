/*
 * A fire skill that hovers 1.5 units ahead of the player along the aimed direction and shoots
 * three arrows in a fan. Fire aims and places it, creates the child pool on first use, and starts
 * Anim, which fades in, launches the arrows and fades out. It also starts CheckDisposePoint, which
 * keeps the launcher tracking the player's aim until every arrow is done.
 */
using UnityEngine;
using System.Collections;

public class FireArrow : SkillBaseCtrl
{
    public override void Fire()
    {
        var player_ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = player_ctrl.info.vMoveDir;
        // The move direction goes through GetSkillDir, and the result also becomes the player's
        // facing.
        vSkillFireDir = player_ctrl.GetSkillDir(vSkillFireDir);
        player_ctrl.info.vDir = vSkillFireDir;
        player_ctrl.CalcRotationFromVector(vSkillFireDir);

        Vector3 fire_pos = vSkillFireDir.normalized * 1.5f;
        transform.position = Player.transform.position + fire_pos;
        transform.rotation = GetSkillRotation();


        // Created only on the first Fire of this instance and reused by later casts.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(3, Resources.Load<GameObject>("Prefabs/Skills/Fire/FireArrow"), null);
        }

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Anim()
    {
        float timer = 0;
        float mtimer = 0.1f;

        var spr = GetComponent<SpriteRenderer>();
        Color start = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Color end = Color.white;

        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            spr.color = Color.Lerp(start, end, timer / mtimer);
        }
        spr.color = end;

        int i = 0;
        SoundManager.Instance.Play("sfx_skill_fire_arrow_01");
        for(; i < 3; ++i)
        {
            // Arrow i is taken by index; a null or destroyed result is skipped.
            var obj = ChildPool.Alloc(i);

            if(obj)
            {
                var t_dir = vSkillFireDir;
                // For i = 0, 1 and 2 the direction turns by -15, 0 and +15 degrees about z, and
                // the sprite gets the same offset.
                t_dir = Quaternion.Euler(0, 0, -15 + 15 * i) * t_dir;

                obj.GetComponent<FireArrowChild>().SetParentInfo(Player, ChildPool, this, Ctrl);

                obj.transform.position = transform.position;
                obj.transform.rotation = transform.rotation * Quaternion.Euler(0, 0, -15 + 15 * i);

                obj.GetComponent<LinearMovable>().velocity = t_dir * 10.5f;
                obj.GetComponent<FireArrowChild>().CheckDisposeDistance(20.0f);
            }
        }

        timer = 0.0f;
        mtimer = 0.5f;

        // Fade out over 0.5 s; the loop's last lerp uses t below 1, so the colour is set to fully
        // transparent after it.
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(end, start, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }

        spr.color = start;
    }

    public override IEnumerator CheckDisposePoint()
    {
        var player_ctrl = Player.GetComponent<PlayerCtrl>();
        // Each frame the launcher re-aims and follows the player, and the player's vDir is
        // rewritten too.
        while(true)
        {
            vSkillFireDir = player_ctrl.info.vMoveDir;
            vSkillFireDir = player_ctrl.GetSkillDir(vSkillFireDir);
            player_ctrl.info.vDir = vSkillFireDir;
            player_ctrl.CalcRotationFromVector(vSkillFireDir);

            Vector3 fire_pos = vSkillFireDir.normalized * 1.5f;
            transform.position = Player.transform.position + fire_pos;
            transform.rotation = GetSkillRotation();

            // All arrows go back to the pool before the skill disposes itself.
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
