/*
 * Fires five parallel shots from the player in a shallow line across the fire direction, each from
 * its own pool and each carrying a DemonAttackChild component. Fire resolves the direction and
 * stops before launching if it is zero or the reachable range is 0.5 or less. Otherwise it places
 * the five shots at rotated offsets, launches them at speed 16.5 along one heading and starts
 * CheckDisposePoint. That coroutine polls IsAllChildDone each frame, then Release frees the four
 * side pools, bUseSkill is cleared and the skill is disposed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class DemonAttack : SkillBaseCtrl
{
    public GameObject oriCenter;
    public GameObject oriWing_L1;
    public GameObject oriWing_R1;
    public GameObject oriWing_L2;
    public GameObject oriWing_R2;

    /// <summary>
    /// The side pools are constructed here but get prototypes only in Fire's setup block, which
    /// runs while ChildPool is null.
    /// </summary>
    public ObjectPool pool_l1 = new ObjectPool();
    public ObjectPool pool_r1 = new ObjectPool();
    public ObjectPool pool_l2 = new ObjectPool();
    public ObjectPool pool_r2 = new ObjectPool();

    public override void Fire()
    {
        PlayerCtrl pCtrl = Player.GetComponent<PlayerCtrl>();
        //中心に配置しているオブジェクトからの回転・座標変換用データ
        //(右-左, 右-下, 右-上)   ---  ★移動方向の(左, 右)に一致 ★
        Vector2[] rotVec = { new Vector2(0.09f, 0.4f), new Vector2(0.03f, 0.2f), new Vector2(0.05f, 0.0f), new Vector2(0.03f, -0.2f), new Vector2(0.09f, -0.4f) };

        // GetSkillDir_2 replaces the move direction, and a zero result is the failure case below.
        vSkillFireDir = pCtrl.info.vMoveDir;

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

        // The setup runs once, keyed on ChildPool alone, and gives ChildPool the centre prototype
        // and each side pool its wing prototype.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, oriCenter);
            pool_l1.Init(1, oriWing_L1);
            pool_r1.Init(1, oriWing_R1);
            pool_l2.Init(1, oriWing_L2);
            pool_r2.Init(1, oriWing_R2);
        }

        // Vector2.Angle is unsigned, so a downward direction becomes 360 minus it. For the
        // direction (-1,0), y is 0 and not below it, so the angle stays 180.
        float iAngle = vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir)
                                            : Vector2.Angle(Vector2.right, vSkillFireDir);
        iAngle *= Mathf.Deg2Rad;
        // These rotate rotVec offsets (+x along the fire direction, +y to its left) into world
        // space. Firing left (180 degrees: cos -1, sin 0) turns rotVec[0] (0.09, 0.4) into (-0.09,
        // -0.4), which is ahead of the skill position and on the shooter's left.
        float rotCos = Mathf.Cos(iAngle);
        float rotSin = Mathf.Sin(iAngle);


        GameObject child = ChildPool.Alloc();

        GameObject child_L1 = pool_l1.Alloc();
        GameObject child_R1 = pool_r1.Alloc();
        GameObject child_L2 = pool_l2.Alloc();
        GameObject child_R2 = pool_r2.Alloc();

        // The offsets run outer (0.09 ahead, ±0.4 to the side), middle (0.03 ahead, ±0.2) and
        // centre (0.05 ahead, no side offset), with rotVec index 0 on the left and index 4 on the
        // right.
        if (child_L2)
        {
            // No shot is turned: each uses the plain fire direction, so all five stay parallel.
            Vector2 wingDir = vSkillFireDir;


            float transX = rotCos * rotVec[0].x - rotSin * rotVec[0].y;
            float transY = rotSin * rotVec[0].x + rotCos * rotVec[0].y;


            //再度 配置
            child_L2.GetComponent<DemonAttackChild>().SetParentInfo(Player, pool_l2, this, Ctrl);
            // Offsets are added to the skill's own position, which was set to the player's
            // position above.
            child_L2.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child_L2.transform.rotation = transform.rotation;
            // All five shots share the speed 16.5.
            child_L2.GetComponent<LinearMovable>().velocity = wingDir * 16.5f;
            child_L2.GetComponent<DemonAttackChild>().CheckDisposeDistance(rng);
        }

        if (child_L1)
        {
            Vector2 wingDir = vSkillFireDir;


            float transX = rotCos * rotVec[1].x - rotSin * rotVec[1].y;
            float transY = rotSin * rotVec[1].x + rotCos * rotVec[1].y;


            //再度 配置
            child_L1.GetComponent<DemonAttackChild>().SetParentInfo(Player, pool_l1, this, Ctrl);
            child_L1.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child_L1.transform.rotation = transform.rotation;
            child_L1.GetComponent<LinearMovable>().velocity = wingDir * 16.5f;
            child_L1.GetComponent<DemonAttackChild>().CheckDisposeDistance(rng);
        }

        // The centre shot comes from ChildPool, so its SetParentInfo call receives that pool
        // rather than a side pool.
        if (child)
        {
            Vector2 wingDir = vSkillFireDir;


            float transX = rotCos * rotVec[2].x - rotSin * rotVec[2].y;
            float transY = rotSin * rotVec[2].x + rotCos * rotVec[2].y;


            //再度 配置
            child.GetComponent<DemonAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            child.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child.transform.rotation = transform.rotation;
            child.GetComponent<LinearMovable>().velocity = wingDir * 16.5f;
            child.GetComponent<DemonAttackChild>().CheckDisposeDistance(rng);
        }

        if (child_R1)
        {
            Vector2 wingDir = vSkillFireDir;


            float transX = rotCos * rotVec[3].x - rotSin * rotVec[3].y;
            float transY = rotSin * rotVec[3].x + rotCos * rotVec[3].y;


            //再度 配置
            child_R1.GetComponent<DemonAttackChild>().SetParentInfo(Player, pool_r1, this, Ctrl);
            child_R1.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child_R1.transform.rotation = transform.rotation;
            child_R1.GetComponent<LinearMovable>().velocity = wingDir * 16.5f;
            child_R1.GetComponent<DemonAttackChild>().CheckDisposeDistance(rng);
        }

        if (child_R2)
        {
            Vector2 wingDir = vSkillFireDir;


            float transX = rotCos * rotVec[4].x - rotSin * rotVec[4].y;
            float transY = rotSin * rotVec[4].x + rotCos * rotVec[4].y;


            //再度 配置
            child_R2.GetComponent<DemonAttackChild>().SetParentInfo(Player, pool_r2, this, Ctrl);
            child_R2.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child_R2.transform.rotation = transform.rotation;
            child_R2.GetComponent<LinearMovable>().velocity = wingDir * 16.5f;
            child_R2.GetComponent<DemonAttackChild>().CheckDisposeDistance(rng);
        }

        // This subtraction comes after both early returns, so an aborted cast never reaches it.
        var mTemp = Player.GetComponent<PlayerCtrl>().info;
        mTemp.nMP -= nCost;

        // The coroutine starts only when every check above has passed.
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
    /// Frees the four side pools after base.Release; ChildPool is not freed directly here.
    /// </summary>
    public override void Release()
    {
        base.Release();

        if (pool_l1 != null)
        {
            pool_l1.AllFree();
        }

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
