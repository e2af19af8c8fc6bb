/*
 * Fires eight projectiles outward in a ring around the player, spaced evenly starting from the
 * player's aim direction. The child pool is created on the first Fire and reused afterwards. A
 * coroutine then waits until all children are done, frees them and disposes of the skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindCutter : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl pl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = pl.info.vMoveDir; //	    # 키입력

        // The raw move input is adjusted by GetSkillDir and stored as the player's facing, so each
        // projectile direction below is based on this result.
        vSkillFireDir = pl.GetSkillDir(vSkillFireDir);
        pl.info.vDir = vSkillFireDir;


        pl.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        if (ChildPool == null )
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(8, Resources.Load<GameObject>("Prefabs/Skills/Wind/W"));
        }
        // With the 8 pooled children, the step is 360 / 8 = 45 degrees, so child i travels at 45 *
        // i degrees from the facing.
        float rnd = 360.0f / ChildPool.Count;

        SoundManager.Instance.Play("sfx_skill_wind_cutter_01");

        for (int i = 0; i < ChildPool.Count; i++)
        {
            GameObject child = ChildPool.Alloc();

            Vector2 dir = Quaternion.Euler(0, 0, rnd * i) * Player.GetComponent<PlayerCtrl>().info.vDir;
            // Vector2.Angle returns only 0 to 180 degrees, so directions pointing downward are
            // mirrored: (0, -1) gives 90, which becomes 270.
            float angle = dir.y < 0.0f ? 360.0f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);

            child.GetComponent<WindCutterChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
            child.GetComponent<WindCutterChild>().CheckDisposeDistance(20.0f);
            child.transform.position = Player.transform.position;
            child.transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
            // Velocity uses the normalised direction, so every projectile moves at 10 units per
            // second whatever the input magnitude.
            child.GetComponent<LinearMovable>().velocity = dir.normalized * 10f;

            child.GetComponent<WindCutterChild>().CheckDisposeDistance(20.0f);
            child.GetComponent<WindCutterChild>().Init();

        }

        PlayerCtrl.PlayerInfo pi = Player.GetComponent<PlayerCtrl>().info;
        // Mana is charged once per cast, after all children have been launched.
        pi.nMP -= nCost;//	# 마력차감
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(CheckDisposePoint());
    }

    public override IEnumerator CheckDisposePoint()
    {
        // Checks once per frame, and all children are freed only when IsAllChildDone reports that
        // every one has finished.
        while (true)
        {
            if (IsAllChildDone())
            {
                ChildPool.AllFree();
                SkillDispose();
            }
            yield return null;
        }
    }

}
