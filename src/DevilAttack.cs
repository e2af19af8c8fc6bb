/*
 * Fires four shots from the player: an inner pair along the fire direction and an outer pair
 * turned 7.5 degrees outward, each from its own pool and each carrying a DevilAttackChild
 * component. Fire resolves the direction and stops before launching if it is zero or the reachable
 * range is 0.5 or less. Otherwise it places the shots at rotated offsets, launches them at speed
 * 16.5 and starts CheckDisposePoint. That coroutine polls IsAllChildDone each frame, then Release
 * frees the extra pools, bUseSkill is cleared and the skill is disposed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DevilAttack : SkillBaseCtrl
{
    public GameObject oriWing_L1;
    public GameObject oriWing_R1;
    public GameObject oriWing_L2;
    public GameObject oriWing_R2;

    /// <summary>
    /// These three pools are created in Fire together with ChildPool, which here holds the shot
    /// built from oriWing_L1.
    /// </summary>
    public ObjectPool pool_r1;
    public ObjectPool pool_l2;
    public ObjectPool pool_r2;

    public override void Fire()
    {
        PlayerCtrl pCtrl = Player.GetComponent<PlayerCtrl>();
        //中心に配置しているオブジェクトからの回転・座標変換用データ
        //(右-左, 右-下, 右-上)   ---  ★移動方向の(左, 右)に一致 ★
        Vector2[] rotVec = { new Vector2(0.05f, 0.4f), new Vector2(0.05f, 0.2f), new Vector2(0.05f, -0.2f), new Vector2(0.05f, -0.4f) };

        // GetSkillDir_2 replaces the move direction, and a zero result means the cast has failed.
        vSkillFireDir = Player.GetComponent<PlayerCtrl>().info.vMoveDir;

        vSkillFireDir = pCtrl.GetSkillDir_2(vSkillFireDir);

        //魔法発動に失敗=発撃しない
        if (vSkillFireDir == Vector2.zero)
        {
            // Both abort paths repeat the coroutine's finishing order: free pooled shots, clear
            // bUseSkill, dispose the skill.
            Release();

            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        pCtrl.info.vDir = vSkillFireDir;
        pCtrl.CalcRotationFromVector(pCtrl.info.vDir);

        //現在のプレイヤーの座標に配置
        transform.position = Player.transform.position;

        //魔法の角度変更
        transform.rotation = GetSkillRotation();

        // rng goes to every shot through CheckDisposeDistance, and a value of 0.5 or less ends the
        // cast before launch.
        float rng = pCtrl.GetMaxAttackDistance(vSkillFireDir);

        //魔法の距離を0にして消すかどうか
        if (rng <= 0.5f)
        {
            Release();

            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        // All four pools are created together, with ChildPool as the only test, and later casts
        // reuse them.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            pool_r1 = new ObjectPool();
            pool_l2 = new ObjectPool();
            pool_r2 = new ObjectPool();

            ChildPool.Init(1, oriWing_L1);
            pool_r1.Init(1, oriWing_R1);
            pool_l2.Init(1, oriWing_L2);
            pool_r2.Init(1, oriWing_R2);
        }

        // Vector2.Angle is unsigned (0–180), so a downward direction becomes 360 minus it; for
        // example (0,-1) gives 90, which becomes 270.
        float iAngle = vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir)
                                            : Vector2.Angle(Vector2.right, vSkillFireDir);

        iAngle *= Mathf.Deg2Rad;
        // These rotate rotVec offsets (+x along the fire direction, +y to its left) into world
        // space. Every offset is 0.05 ahead, at ±0.2 for the inner pair and ±0.4 for the outer
        // pair; firing up turns rotVec[0] (0.05, 0.4) into (-0.4, 0.05).
        float rotCos = Mathf.Cos(iAngle);
        float rotSin = Mathf.Sin(iAngle);

        GameObject child = ChildPool.Alloc();

        GameObject child_R1 = pool_r1.Alloc();
        GameObject child_L2 = pool_l2.Alloc();
        GameObject child_R2 = pool_r2.Alloc();

        if (child_L2)
        {
            // The outer-left shot turns +7.5 degrees counterclockwise, applied to both its heading
            // and its sprite, so it spreads away from the inner pair.
            Vector2 wingDir = Quaternion.Euler(0f, 0f, 7.5f) * vSkillFireDir;


            float transX = rotCos * rotVec[0].x - rotSin * rotVec[0].y;
            float transY = rotSin * rotVec[0].x + rotCos * rotVec[0].y;


            //再度 配置
            child_L2.GetComponent<DevilAttackChild>().SetParentInfo(Player, pool_l2, this, Ctrl);
            child_L2.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child_L2.transform.rotation = Quaternion.Euler(0f, 0f, 7.5f) * transform.rotation;
            child_L2.GetComponent<LinearMovable>().velocity = wingDir * 16.5f;
            child_L2.GetComponent<DevilAttackChild>().CheckDisposeDistance(rng);
        }

        if (child)
        {
            // The inner pair keeps the unrotated fire direction and flies parallel.
            Vector2 wingDir = vSkillFireDir;


            float transX = rotCos * rotVec[1].x - rotSin * rotVec[1].y;
            float transY = rotSin * rotVec[1].x + rotCos * rotVec[1].y;


            //再度 配置
            child.GetComponent<DevilAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            // Offsets are added to the skill's own position, which was set to the player's
            // position above.
            child.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child.transform.rotation = transform.rotation;
            child.GetComponent<LinearMovable>().velocity = wingDir * 16.5f;
            child.GetComponent<DevilAttackChild>().CheckDisposeDistance(rng);
        }

        if (child_R1)
        {
            Vector2 wingDir =  vSkillFireDir;


            float transX = rotCos * rotVec[2].x - rotSin * rotVec[2].y;
            float transY = rotSin * rotVec[2].x + rotCos * rotVec[2].y;


            //再度 配置
            child_R1.GetComponent<DevilAttackChild>().SetParentInfo(Player, pool_r1, this, Ctrl);
            child_R1.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child_R1.transform.rotation = transform.rotation;
            child_R1.GetComponent<LinearMovable>().velocity = wingDir * 16.5f;
            child_R1.GetComponent<DevilAttackChild>().CheckDisposeDistance(rng);
        }

        if (child_R2)
        {
            // The outer-right shot mirrors the outer-left one, with rotVec[3]'s negated side
            // offset and a -7.5 degree turn.
            Vector2 wingDir = Quaternion.Euler(0f, 0f, -7.5f) * vSkillFireDir;


            float transX = rotCos * rotVec[3].x - rotSin * rotVec[3].y;
            float transY = rotSin * rotVec[3].x + rotCos * rotVec[3].y;


            //再度 配置
            child_R2.GetComponent<DevilAttackChild>().SetParentInfo(Player, pool_r2, this, Ctrl);
            child_R2.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child_R2.transform.rotation = Quaternion.Euler(0f, 0f, -7.5f) * transform.rotation;
            child_R2.GetComponent<LinearMovable>().velocity = wingDir * 16.5f;
            child_R2.GetComponent<DevilAttackChild>().CheckDisposeDistance(rng);
        }

        // This subtraction comes after both early returns, so an aborted cast never reaches it.
        var mTemp = Player.GetComponent<PlayerCtrl>().info;
        mTemp.nMP -= nCost;

        // The coroutine starts only on a successful cast.
        StartCoroutine(CheckDisposePoint());
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // This is polled once per frame, and the break is the only exit.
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
    /// Frees the three extra pools after base.Release, skipping any that are null; ChildPool is not
    /// freed directly here.
    /// </summary>
    public override void Release()
    {
        base.Release();

        if (pool_r1 != null)
        {
            pool_r1.AllFree();
        }

        if (pool_l2 != null)
        {
            pool_l2.AllFree();
        }

        if (pool_r2 != null)
        {
            pool_r2.AllFree();
        }
    }
}
