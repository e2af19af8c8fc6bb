/*
 * Fires three projectiles in a tight fan: one straight along the skill direction and two turned 30
 * degrees to either side, each starting 0.15 apart across the firing line. Fire checks the
 * direction and range and leaves through Release, clearing bUseSkill and disposing if either
 * fails. Otherwise it creates a three-slot pool the first time and places each child with
 * TripleAttackChild at a rotated offset, giving all of them the range limit. CheckDisposePoint
 * then polls each frame and tears the skill down once every child is done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoseidonAttack : SkillBaseCtrl
{
    public GameObject oriUsed;

    public override void Fire()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();

        // Offsets pair with quats by index, so the top offset flies at +30 degrees and the bottom
        // at -30.
        Vector2[] points = new Vector2[3] { new Vector2(0.05f, 0.15f), new Vector2(0.05f, 0.0f), new Vector2(0.05f, -0.15f) };

        vSkillFireDir = ctrl.info.vMoveDir;

        vSkillFireDir = ctrl.GetSkillDir_2(vSkillFireDir);
        // Without a direction the skill is torn down with no launch or MP cost.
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
        // A range of 0.5 or less, such as 0.2, aborts the same way.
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
            ChildPool.Init(3, oriUsed);
        }

        float angle = Vector2.Angle(Vector2.right, vSkillFireDir);
        // This extends the unsigned angle to a full turn; (-1,-1) gives 225.
        if (vSkillFireDir.y < 0)
            angle = 360 - angle;

        angle *= Mathf.Deg2Rad;
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);

        // Positive z turns counterclockwise, so (1,0) becomes about (0.866, 0.5) for the first
        // child.
        Quaternion[] quats = new Quaternion[3] { Quaternion.Euler(0, 0, 30), Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 0, -30) };
        for (int i = 0; i < ChildPool.Count; i++)
        {
            GameObject obj = ChildPool.Alloc();
            if (obj)
            {
                Vector2 dir = quats[i] * vSkillFireDir;

                // This rotates the offset into the firing direction. At angle 180, with cos -1 and
                // sin 0, (0.05, 0.15) becomes (-0.05, -0.15).
                float x_ = cos * points[i].x - sin * points[i].y;
                float y_ = sin * points[i].x + cos * points[i].y;

                obj.GetComponent<TripleAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                obj.transform.position = transform.position + new Vector3(x_, y_, 0);
                // The sprite is turned by the same angle as its velocity.
                obj.transform.rotation = quats[i] * transform.rotation;
                obj.GetComponent<LinearMovable>().velocity = dir * 16.5f;
                obj.GetComponent<TripleAttackChild>().CheckDisposeDistance(distance);
            }
        }

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        // MP is deducted only after the children are launched.
        info.nMP -= nCost;

        StartCoroutine(CheckDisposePoint());
    }


    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // This loop ends only through this branch, when all children are done.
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
