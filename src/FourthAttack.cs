/*
 * Fires four parallel projectiles from the player along the chosen skill direction, spaced
 * sideways, and waits for all of them to finish before tearing the skill down. Fire resolves the
 * direction and gives up early when there is no direction or too little attack range. Otherwise it
 * builds a four-slot child pool the first time, places each child at an offset rotated into the
 * firing direction, and starts CheckDisposePoint. That coroutine polls every frame and then runs
 * the same three-step teardown as the early exits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FourthAttack : SkillBaseCtrl
{
    public GameObject oriUsed;

    public override void Fire()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();

        // Offsets in skill space, where x is forward and y is sideways, 0.2 apart. They are
        // indexed by the loop counter, so there must be one for each pooled child.
        Vector2[] points = new Vector2[4] { new Vector2(0.05f, 0.3f), new Vector2(0.05f, 0.1f), new Vector2(0.05f, -0.1f), new Vector2(0.05f, -0.3f) };

        vSkillFireDir = ctrl.info.vMoveDir;

        vSkillFireDir = ctrl.GetSkillDir_2(vSkillFireDir);
        // A zero direction aborts before any child is placed or any MP is charged.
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
        // A range of 0.5 or less, such as 0.4, also aborts with no cost.
        if (distance <= 0.5f)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            base.SkillDispose();
            return;
        }

        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(4, oriUsed);
        }

        // Vector2.Angle is unsigned (0 to 180), so downward directions become 360 minus it; (0,-1)
        // gives 270.
        float angle = Vector2.Angle(Vector2.right, vSkillFireDir);
        if (vSkillFireDir.y < 0)
            angle = 360 - angle;

        angle *= Mathf.Deg2Rad;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);

        for (int i = 0; i < ChildPool.Count; i++)
        {
            GameObject obj = ChildPool.Alloc();
            if (obj)
            {
                Vector2 dir = vSkillFireDir;

                // This is a 2D rotation of the offset. For direction (0,1) the angle is 90, so cos
                // is 0 and sin is 1, and (0.05, 0.3) becomes (-0.3, 0.05), which lies across the
                // firing line.
                float x_ = cos * points[i].x - sin * points[i].y;
                float y_ = sin * points[i].x + cos * points[i].y;

                obj.GetComponent<FourthAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                obj.transform.position = transform.position + new Vector3(x_, y_, 0);
                obj.transform.rotation = transform.rotation;
                obj.GetComponent<LinearMovable>().velocity = dir * 16.5f;
                obj.GetComponent<FourthAttackChild>().CheckDisposeDistance(distance);
            }
        }

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        // MP is charged only here, after launch, so none of the aborts above cost anything.
        info.nMP -= nCost;

        StartCoroutine(CheckDisposePoint());
    }


    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // Release, clearing bUseSkill and disposing happen together, only once every child
            // reports done; until then yield null rechecks on the next frame.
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
}
