/*
 * Fires a five-projectile fan: a center shot straight ahead and wings at plus and minus 15 and 30
 * degrees. Each shot comes from its own one-slot pool: the center from ChildPool, the wings from
 * pool_l1, pool_r1, pool_l2 and pool_r2. Fire checks direction and range, creates the pools the
 * first time, allocates one object from each and configures any allocation that succeeded. It then
 * charges MP and starts CheckDisposePoint, which waits for all children to be done. Release is
 * overridden so the wing pools, which the base class does not know about, are freed too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KingSpiritAttack : SkillBaseCtrl
{
    /// <summary>
    /// Prefabs for the center shot and the four wings, one prefab for each pool.
    /// </summary>
    public GameObject oriCenter;
    public GameObject oriWing_L1;
    public GameObject oriWing_R1;
    public GameObject oriWing_L2;
    public GameObject oriWing_R2;

    /// <summary>
    /// The wing pools are created with the component but initialized only in Fire, alongside
    /// ChildPool.
    /// </summary>
    public ObjectPool pool_l1 = new ObjectPool();
    public ObjectPool pool_r1 = new ObjectPool();
    public ObjectPool pool_l2 = new ObjectPool();
    public ObjectPool pool_r2 = new ObjectPool();

    public override void Fire()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();

        // Offsets from top to bottom, indexed by hand as 0 = L2, 1 = L1, 2 = center, 3 = R1, 4 =
        // R2. The outer wings sit slightly less far forward (0.04 instead of 0.05).
        Vector2[] points = new Vector2[5] { new Vector2(0.04f, 0.5f), new Vector2(0.05f, 0.25f), new Vector2(0.05f, 0f), new Vector2(0.05f, -0.25f), new Vector2(0.04f, -0.5f) };

        vSkillFireDir = ctrl.info.vMoveDir;

        vSkillFireDir = ctrl.GetSkillDir_2(vSkillFireDir);
        // Calls Release, so even an early abort also frees the wing pools through the override
        // below.
        if (vSkillFireDir == Vector2.zero)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            base.SkillDispose();
            return;
        }

        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(ctrl.info.vDir);

        this.transform.position = Player.transform.position;
        this.transform.rotation = GetSkillRotation();

        float distance = ctrl.GetMaxAttackDistance(vSkillFireDir);
        // A range of 0.5 or less, such as 0.5 exactly, aborts before launch.
        if (distance <= 0.5f)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            base.SkillDispose();
            return;
        }

        // All five pools are initialized only when ChildPool is null, so the wing pools are set up
        // only when ChildPool is.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, oriCenter);
            pool_l1.Init(1, oriWing_L1);
            pool_r1.Init(1, oriWing_R1);
            pool_l2.Init(1, oriWing_L2);
            pool_r2.Init(1, oriWing_R2);
        }

        float angle = Vector2.Angle(Vector2.right, vSkillFireDir);
        // This maps the unsigned angle onto a full turn; (0,-1) gives 270.
        if (vSkillFireDir.y < 0)
            angle = 360 - angle;

        angle *= Mathf.Deg2Rad;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);

        // Each pool has one slot. A failed allocation only skips that shot, and the rest still
        // fire.
        GameObject center = ChildPool.Alloc();
        GameObject wingL1 = pool_l1.Alloc();
        GameObject wingR1 = pool_r1.Alloc();
        GameObject wingL2 = pool_l2.Alloc();
        GameObject wingR2 = pool_r2.Alloc();


        if (wingL2)
        {
            // The outermost left wing turns the direction 30 degrees counterclockwise: (1,0)
            // becomes about (0.866, 0.5).
            Vector2 dir = Quaternion.Euler(0, 0, 30) * vSkillFireDir;

            // Uses the top offset. Facing (0,1), with cos 0 and sin 1, (0.04, 0.5) becomes (-0.5,
            // 0.04).
            float x_ = cos * points[0].x - sin * points[0].y;
            float y_ = sin * points[0].x + cos * points[0].y;

            // Each wing is handed its own pool, not ChildPool, so it returns to the pool it came
            // from.
            wingL2.GetComponent<KingSpiritAttackChild>().SetParentInfo(Player, pool_l2, this, Ctrl);
            wingL2.transform.position = transform.position + new Vector3(x_, y_, 0);
            wingL2.transform.rotation = Quaternion.Euler(0, 0, 30) * transform.rotation;
            wingL2.GetComponent<LinearMovable>().velocity = dir * 16.5f;
            wingL2.GetComponent<KingSpiritAttackChild>().CheckDisposeDistance(distance);
        }

        if (wingL1)
        {
            // The inner left wing is turned half as far as L2.
            Vector2 dir = Quaternion.Euler(0, 0, 15) * vSkillFireDir;

            float x_ = cos * points[1].x - sin * points[1].y;
            float y_ = sin * points[1].x + cos * points[1].y;

            wingL1.GetComponent<KingSpiritAttackChild>().SetParentInfo(Player, pool_l1, this, Ctrl);
            wingL1.transform.position = transform.position + new Vector3(x_, y_, 0);
            wingL1.transform.rotation = Quaternion.Euler(0, 0, 15) * transform.rotation;
            wingL1.GetComponent<LinearMovable>().velocity = dir * 16.5f;
            wingL1.GetComponent<KingSpiritAttackChild>().CheckDisposeDistance(distance);
        }

        if (center)
        {
            Vector2 dir = vSkillFireDir;

            float x_ = cos * points[2].x - sin * points[2].y;
            float y_ = sin * points[2].x + cos * points[2].y;

            // Only the center shot is tied to ChildPool.
            center.GetComponent<KingSpiritAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            center.transform.position = transform.position + new Vector3(x_, y_, 0);
            center.transform.rotation = transform.rotation;
            center.GetComponent<LinearMovable>().velocity = dir * 16.5f;
            center.GetComponent<KingSpiritAttackChild>().CheckDisposeDistance(distance);
        }

        if (wingR1)
        {
            // The inner right wing turns clockwise, the mirror of L1.
            Vector2 dir = Quaternion.Euler(0, 0, -15) * vSkillFireDir;

            float x_ = cos * points[3].x - sin * points[3].y;
            float y_ = sin * points[3].x + cos * points[3].y;

            wingR1.GetComponent<KingSpiritAttackChild>().SetParentInfo(Player, pool_r1, this, Ctrl);
            wingR1.transform.position = transform.position + new Vector3(x_, y_, 0);
            wingR1.transform.rotation = Quaternion.Euler(0, 0, -15) * transform.rotation;
            wingR1.GetComponent<LinearMovable>().velocity = dir * 16.5f;
            wingR1.GetComponent<KingSpiritAttackChild>().CheckDisposeDistance(distance);
        }

        if (wingR2)
        {
            // The outer right wing mirrors L2 at -30 degrees.
            Vector2 dir = Quaternion.Euler(0, 0, -30) * vSkillFireDir;

            float x_ = cos * points[4].x - sin * points[4].y;
            float y_ = sin * points[4].x + cos * points[4].y;

            // All five shots share the same range limit and speed factor of 16.5.
            wingR2.GetComponent<KingSpiritAttackChild>().SetParentInfo(Player, pool_r2, this, Ctrl);
            wingR2.transform.position = transform.position + new Vector3(x_, y_, 0);
            wingR2.transform.rotation = Quaternion.Euler(0, 0, -30) * transform.rotation;
            wingR2.GetComponent<LinearMovable>().velocity = dir * 16.5f;
            wingR2.GetComponent<KingSpiritAttackChild>().CheckDisposeDistance(distance);
        }

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        // MP is charged once for the whole fan, after launch.
        info.nMP -= nCost;

        StartCoroutine(CheckDisposePoint());
    }


    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // Teardown waits until IsAllChildDone reports every child finished.
            if (IsAllChildDone())
            {
                Release();
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                base.SkillDispose();
                break;
            }
            yield return null;
        }
    }


    public override void Release()
    {
        // The base release runs first, then each wing pool has all its objects freed; the null
        // checks guard each pool on its own.
        base.Release();

        if (pool_l1 != null) pool_l1.AllFree();
        if (pool_r1 != null) pool_r1.AllFree();
        if (pool_l2 != null) pool_l2.AllFree();
        if (pool_r2 != null) pool_r2.AllFree();
    }
}
