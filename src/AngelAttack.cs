/*
 * Fires three projectiles side by side along the player's skill direction and ends the skill once
 * the children finish. Fire resolves and checks the aim and range, then lazily sets up one pool
 * per projectile. It places each projectile at a rotated offset from the player and gives it a
 * velocity and the maximum travel distance. Finally it subtracts the MP cost and starts
 * CheckDisposePoint, which polls IsAllChildDone every frame. Once that reports true, the coroutine
 * releases the pools, clears bUseSkill and disposes the skill. Release extends the base release by
 * freeing the two wing pools as well.
 */
using UnityEngine;
using System.Collections;

public class AngelAttack : SkillBaseCtrl {

    /// <summary>
    /// The wing projectiles each get their own pool, while the center projectile uses the inherited
    /// ChildPool. All three are initialized with one object in Fire.
    /// </summary>
    public ObjectPool pool_l = new ObjectPool();
    public ObjectPool pool_r = new ObjectPool();

    public GameObject oriCenter;
    public GameObject oriWing_L;
    public GameObject oriWing_R;
    public override void Fire()
    {
        PlayerCtrl p_ctrl = Player.GetComponent<PlayerCtrl>();

        // Offsets are in skill-local space, with x along the fire direction and y across it. Index
        // 0 (+0.6) is the left wing, 1 is the center and 2 (-0.6) is the right wing, each 0.05
        // ahead of the player.
        Vector2[] poss = new Vector2[3] { new Vector2(0.05f, 0.6f),  new Vector2(0.05f, 0f), new Vector2(0.05f, -0.6f) };

        vSkillFireDir = p_ctrl.info.vMoveDir;

        vSkillFireDir = p_ctrl.GetSkillDir_2(vSkillFireDir);

        // A zero vector means no usable aim. The skill is torn down before any pool is touched or
        // any MP is spent.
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

        // When the reachable distance is 0.5 or less, nothing is launched and the skill aborts the
        // same way as for a zero direction.
        if (fDist <= 0.5f)
        {
            Release();

            Player.GetComponent<PlayerCtrl>().bUseSkill = false;

            SkillDispose();

            return;
        }


        // ChildPool being null marks the first launch for this instance. All three pools are
        // initialized together, so later Fire calls reuse the same pooled objects.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, oriCenter);

            pool_l.Init(1, oriWing_L);
            pool_r.Init(1, oriWing_R);
        }

        // Vector2.Angle is unsigned (0 to 180), so downward directions are mirrored to get a full
        // 0 to 360 angle. For example, aiming (0, -1) gives 90, which becomes 270.
        float ang = vSkillFireDir.y < 0.0f ? 360f - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir);

        ang = ang * Mathf.Deg2Rad;

        // co and si form a 2D rotation applied to the local offsets. Aiming straight up (90
        // degrees) gives co = 0 and si = 1, so offset (0.05, 0.6) becomes (-0.6, 0.05) and the
        // left wing sits to the player's left.
        float co = Mathf.Cos(ang);
        float si = Mathf.Sin(ang);

        // Each Alloc result is null-checked below, so a projectile whose pool yields nothing is
        // simply not launched.
        GameObject obj_center = ChildPool.Alloc();
        GameObject obj_l = pool_l.Alloc();
        GameObject obj_r = pool_r.Alloc();

        if (obj_l) {

            Vector2 moveDir = vSkillFireDir;
            float xx = co * poss[0].x - si * poss[0].y;
            float yy = si * poss[0].x + co * poss[0].y;
            obj_l.GetComponent<AngelAttackChild>().SetParentInfo(Player, pool_l, this, Ctrl);
            obj_l.transform.position = transform.position + new Vector3(xx, yy, 0.0f);

            obj_l.transform.rotation = transform.rotation;
            // The velocity is the fire direction scaled by 16.5, so its magnitude also depends on
            // that vector's length.
            obj_l.GetComponent<LinearMovable>().velocity = moveDir * 16.5f;

            // Every projectile receives the same maximum distance computed from the fire direction
            // above.
            obj_l.GetComponent<AngelAttackChild>().CheckDisposeDistance(fDist);
        }


        if (obj_center)
        {
            Vector2 moveDir = vSkillFireDir;
            float xx = co * poss[1].x - si * poss[1].y;
            float yy = si * poss[1].x + co * poss[1].y;
            obj_center.GetComponent<AngelAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            obj_center.transform.position = transform.position + new Vector3(xx, yy, 0.0f);

            obj_center.transform.rotation = transform.rotation;
            obj_center.GetComponent<LinearMovable>().velocity = moveDir * 16.5f;

            obj_center.GetComponent<AngelAttackChild>().CheckDisposeDistance(fDist);
        }
        

        if (obj_r)
        {
            Vector2 moveDir = vSkillFireDir;

            float xx = co * poss[2].x - si * poss[2].y;
            float yy = si * poss[2].x + co * poss[2].y;
            obj_r.GetComponent<AngelAttackChild>().SetParentInfo(Player, pool_r, this, Ctrl);
            obj_r.transform.position = transform.position + new Vector3(xx, yy, 0.0f);

            obj_r.transform.rotation = transform.rotation;
            obj_r.GetComponent<LinearMovable>().velocity = moveDir * 16.5f;

            obj_r.GetComponent<AngelAttackChild>().CheckDisposeDistance(fDist);
        }

        // MP is only charged after the launch, so both early aborts are free.
        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP = info.nMP - nCost;

        StartCoroutine(CheckDisposePoint());
    }

    public override IEnumerator CheckDisposePoint()
    {
        // Checked once per frame until the children are done, then the loop exits after tearing
        // the skill down.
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

    /// <summary>
    /// The base release runs first, then both wing pools have all their objects freed.
    /// </summary>
    public override void Release()
    {
        base.Release();
        if (pool_l != null)
        {
            pool_l.AllFree();
        }
        if (pool_r != null)
        {
            pool_r.AllFree();
        }
    }
}
