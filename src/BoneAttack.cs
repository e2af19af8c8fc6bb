/*
 * Fires two parallel projectiles along the player's skill direction and ends the skill when both
 * are done. The steps match the three-way attack: aim and abort checks, lazy pool setup, rotated
 * side offsets, velocity and distance handoff to each TwiceAttackChild, then the MP charge.
 * CheckDisposePoint then polls IsAllChildDone each frame and releases, clears bUseSkill and
 * disposes once it is true. The left projectile uses the inherited ChildPool and the right one
 * uses pool_r.
 */
using UnityEngine;
using System.Collections;

public class BoneAttack : SkillBaseCtrl
{
    public GameObject oriLeft;
    public GameObject oriRight;

    /// <summary>
    /// This pool is only created in Fire, together with ChildPool, so it stays null until the first
    /// Fire that gets past both abort checks.
    /// </summary>
    ObjectPool pool_r;

    public override void Fire()
    {
        PlayerCtrl p_ctrl = Player.GetComponent<PlayerCtrl>();

        // The offsets are 0.05 ahead and 0.25 to each side, with index 0 on the left and index 1
        // on the right.
        Vector2[] poss = new Vector2[2] { new Vector2(0.05f, 0.25f), new Vector2(0.05f, -0.25f) };

        vSkillFireDir = p_ctrl.info.vMoveDir;

        vSkillFireDir = p_ctrl.GetSkillDir_2(vSkillFireDir);

        if (vSkillFireDir == Vector2.zero)
        {
            Release();

            Player.GetComponent<PlayerCtrl>().bUseSkill = false;

            SkillDispose();

            return;
        }

        p_ctrl.info.vDir = vSkillFireDir;

        p_ctrl.CalcRotationFromVector(p_ctrl.info.vDir);

        transform.position = Player.transform.position;

        transform.rotation = GetSkillRotation();

        float fDist = p_ctrl.GetMaxAttackDistance(vSkillFireDir);

        if (fDist <= 0.5f)
        {
            Release();

            Player.GetComponent<PlayerCtrl>().bUseSkill = false;

            SkillDispose();

            return;
        }

        // Both pools are created once per instance and hold one object each.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, oriLeft);

            pool_r = new ObjectPool();
            pool_r.Init(1, oriRight);
        }

        // The signed angle works as in the three-way attack; for example, a direction of (1, -1)
        // gives 45, which becomes 315.
        float ang = vSkillFireDir.y < 0.0f ? 360f - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir);

        ang = ang * Mathf.Deg2Rad;

        float co = Mathf.Cos(ang);
        float si = Mathf.Sin(ang);


        GameObject obj_l = ChildPool.Alloc();
        GameObject obj_r;

        if (obj_l)
        {
            Vector2 moveDir = vSkillFireDir;
            float xx = co * poss[0].x - si * poss[0].y;
            float yy = si * poss[0].x + co * poss[0].y;
            obj_l.GetComponent<TwiceAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            obj_l.transform.position = transform.position + new Vector3(xx, yy, 0.0f);

            obj_l.transform.rotation = transform.rotation;
            obj_l.GetComponent<LinearMovable>().velocity = moveDir * 16.5f;

            obj_l.GetComponent<TwiceAttackChild>().CheckDisposeDistance(fDist);
        }

        // The right projectile is allocated only after the left one is configured, and each is
        // skipped if its Alloc returns null.
        obj_r = pool_r.Alloc();

        if (obj_r)
        {
            Vector2 moveDir = vSkillFireDir;

            float xx = co * poss[1].x - si * poss[1].y;
            float yy = si * poss[1].x + co * poss[1].y;
            obj_r.GetComponent<TwiceAttackChild>().SetParentInfo(Player, pool_r, this, Ctrl);
            obj_r.transform.position = transform.position + new Vector3(xx, yy, 0.0f);

            obj_r.transform.rotation = transform.rotation;
            // Both projectiles share the 16.5 speed factor applied to the fire direction.
            obj_r.GetComponent<LinearMovable>().velocity = moveDir * 16.5f;

            obj_r.GetComponent<TwiceAttackChild>().CheckDisposeDistance(fDist);
        }

        // The cost is deducted only when both abort checks have passed.
        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP = info.nMP - nCost;

        StartCoroutine(CheckDisposePoint());
    }

    public override IEnumerator CheckDisposePoint()
    {
        // This polls every frame until both children are done, then tears the skill down once.
        while (true)
        {
            if (IsAllChildDone())
            {
                Release();

                Player.GetComponent<PlayerCtrl>().bUseSkill = false;

                SkillDispose();

                break;
            }
            yield return null;
        }
    }
}
