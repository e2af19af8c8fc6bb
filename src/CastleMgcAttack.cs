/*
 * Fires a three-shot spread from the player: a centre shot along the fire direction and two wing
 * shots turned 15 degrees outward, each taken from its own object pool. Fire first resolves the
 * direction and stops before launching if that direction is zero or the reachable range is 0.5 or
 * less. Otherwise it places and launches each shot and starts CheckDisposePoint. That coroutine
 * waits frame by frame until IsAllChildDone is true, then Release frees the wing pools, bUseSkill
 * is cleared and the skill is disposed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CastleMgcAttack : SkillBaseCtrl
{
    public GameObject oriCenter;
    public GameObject oriWing_L;
    public GameObject oriWing_R;

    /// <summary>
    /// The wing pools are constructed here but get their prototypes only inside Fire's setup block,
    /// which runs while ChildPool is still null.
    /// </summary>
    public ObjectPool pool_l = new ObjectPool();
    public ObjectPool pool_r = new ObjectPool();

    public override void Fire()
    {
        PlayerCtrl pCtrl = Player.GetComponent<PlayerCtrl>();

        //中心に配置しているオブジェクトからの回転・座標変換用データ
        //(右-左, 右-下, 右-上)   ---  ★移動方向の(左, 右)に一致 ★
        Vector2[] rotVec = { new Vector2(-0.2f, 0.6f), new Vector2(0.05f, 0f), new Vector2(-0.2f, -0.6f) };

        // The move direction is only the input: GetSkillDir_2 replaces it, and a zero result is
        // the failure case checked below.
        vSkillFireDir = pCtrl.info.vMoveDir;

        vSkillFireDir = pCtrl.GetSkillDir_2(vSkillFireDir);

        //魔法発動に失敗=発撃しない
        if (vSkillFireDir == Vector2.zero)
        {
            // Each abort path repeats the coroutine's finishing steps in the same order: free
            // pooled shots, clear bUseSkill, dispose the skill.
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

        // rng is passed to every shot through CheckDisposeDistance, and a value of 0.5 or less
        // stops the cast before anything is launched.
        float rng = pCtrl.GetMaxAttackDistance(vSkillFireDir);

        //魔法の距離を0にして消すかどうか
        if (rng <= 0.5f)
        {
            Release();

            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        // The pools are set up only on the first cast that gets this far, and later casts reuse
        // them; the check looks at ChildPool alone.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, oriCenter);
            pool_l.Init(1, oriWing_L);
            pool_r.Init(1, oriWing_R);
        }

        // Vector2.Angle returns an unsigned 0–180 degree value, so for downward directions it is
        // mirrored to 360 minus that value to give a full counterclockwise angle; for example
        // (0,-1) gives 90, which becomes 270.
        float iAngle = vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir)
                                            : Vector2.Angle(Vector2.right, vSkillFireDir);
        iAngle *= Mathf.Deg2Rad;
        // rotCos and rotSin rotate each rotVec offset, where +x is along the fire direction and +y
        // is to its left, into world space. Firing up (90 degrees: cos 0, sin 1) turns rotVec[0]
        // (-0.2, 0.6) into (-0.6, -0.2), which is left of and slightly behind the skill position.
        float rotCos = Mathf.Cos(iAngle);
        float rotSin = Mathf.Sin(iAngle);


        GameObject child = ChildPool.Alloc();

        GameObject child_L = pool_l.Alloc();
        GameObject child_R = pool_r.Alloc();


        if (child_L)
        {
            // For the left wing, the heading and the sprite both turn +15 degrees
            // counterclockwise, so the shot drifts outward to the left of the centre shot.
            Vector2 wingDir_L = Quaternion.Euler(0f, 0f, 15f) * vSkillFireDir;


            float transX = rotCos * rotVec[0].x - rotSin * rotVec[0].y;
            float transY = rotSin * rotVec[0].x + rotCos * rotVec[0].y;


            //再度 配置
            child_L.GetComponent<CastleMgcAttackChild>().SetParentInfo(Player, pool_l, this, Ctrl);
            child_L.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child_L.transform.rotation = Quaternion.Euler(0f, 0f, 15f) * transform.rotation;
            // All three shots move at 16.5, so they differ only in heading and starting offset.
            child_L.GetComponent<LinearMovable>().velocity = wingDir_L * 16.5f;
            child_L.GetComponent<CastleMgcAttackChild>().CheckDisposeDistance(rng);
        }

        if (child)
        {
            Vector2 wingDir = vSkillFireDir;


            float transX = rotCos * rotVec[1].x - rotSin * rotVec[1].y;
            float transY = rotSin * rotVec[1].x + rotCos * rotVec[1].y;


            //再度 配置
            child.GetComponent<CastleMgcAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            child.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child.transform.rotation = transform.rotation;
            child.GetComponent<LinearMovable>().velocity = wingDir * 16.5f;
            child.GetComponent<CastleMgcAttackChild>().CheckDisposeDistance(rng);
        }

        if (child_R)
        {
            // The right wing mirrors the left: rotVec[2] has the negated side offset and the turn
            // is -15 degrees.
            Vector2 wingDir_R = Quaternion.Euler(0f, 0f, -15f) * vSkillFireDir;


            float transX = rotCos * rotVec[2].x - rotSin * rotVec[2].y;
            float transY = rotSin * rotVec[2].x + rotCos * rotVec[2].y;


            //再度 配置
            child_R.GetComponent<CastleMgcAttackChild>().SetParentInfo(Player, pool_r, this, Ctrl);
            child_R.transform.position = transform.position + new Vector3(transX, transY, 0f);
            child_R.transform.rotation = Quaternion.Euler(0f, 0f, -15f) * transform.rotation;
            child_R.GetComponent<LinearMovable>().velocity = wingDir_R * 16.5f;
            child_R.GetComponent<CastleMgcAttackChild>().CheckDisposeDistance(rng);
        }

        // This nMP subtraction comes after both early returns, so an aborted cast never reaches
        // it.
        var mTemp = Player.GetComponent<PlayerCtrl>().info;
        mTemp.nMP -= nCost;

        // The coroutine starts only on a successful cast, because aborted casts have already
        // disposed the skill.
        StartCoroutine(CheckDisposePoint());
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // This is checked once per frame; the break below is the only exit, so the loop runs
            // until IsAllChildDone reports true.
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
    /// Frees both wing pools after base.Release; ChildPool is not freed directly here.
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
