/*
 * Fires three parallel projectiles from the player in the skill direction, spread sideways by a
 * rotated offset pattern. Fire aborts before spending MP when there is no direction or at most 0.5
 * of range; otherwise it turns the player, launches children from a pool built on first use,
 * charges MP and starts CheckDisposePoint. That coroutine runs the same cleanup as the abort paths
 * once IsAllChildDone is true.
 */
using System.Collections;
using UnityEngine;

public class TripleAttack : SkillBaseCtrl
{
    public GameObject oriUsed;

    public override void Fire()
    {
        PlayerCtrl playerCtrl = Player.GetComponent<PlayerCtrl>();
        Vector2[] offsets = { new Vector2(0.05f, 0.15f), new Vector2(0.05f, 0f), new Vector2(0.05f, -0.15f) };

        vSkillFireDir = playerCtrl.info.vMoveDir;
        vSkillFireDir = playerCtrl.GetSkillDir_2(vSkillFireDir);

        if (vSkillFireDir == Vector2.zero)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        playerCtrl.info.vDir = vSkillFireDir;
        playerCtrl.CalcRotationFromVector(playerCtrl.info.vDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        float maxAttackDistance = playerCtrl.GetMaxAttackDistance(vSkillFireDir);

        if (maxAttackDistance <= 0.5f)
        {
            Release();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        // Each offsets entry pairs with one pooled child by index, so the pool size must stay
        // equal to offsets.Length.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(3, oriUsed);
        }

        // Vector2.Angle is unsigned, so directions below the x axis are mapped into 180 to 360:
        // (0,-1) gives 90, then 270.
        float baseAngle = Vector2.Angle(Vector2.right, vSkillFireDir);
        if (vSkillFireDir.y < 0f)
            baseAngle = 360f - baseAngle;
        float radian = baseAngle * Mathf.Deg2Rad;
        float cos = Mathf.Cos(radian);
        float sin = Mathf.Sin(radian);

        for (int i = 0; i < ChildPool.Count; i++)
        {
            GameObject skill = ChildPool.Alloc();
            if (skill)
            {
                Vector2 dir = vSkillFireDir;
                // 2D rotation by the fire angle: firing up (cos 0, sin 1) turns (0.05, 0.15) into
                // (-0.15, 0.05), so the spread stays across the path.
                float offsetX = cos * offsets[i].x - sin * offsets[i].y;
                float offsetY = sin * offsets[i].x + cos * offsets[i].y;

                TripleAttackChild child = skill.GetComponent<TripleAttackChild>();
                child.SetParentInfo(Player, ChildPool, this, Ctrl);

                skill.transform.position = transform.position + new Vector3(offsetX, offsetY, 0f);
                skill.transform.rotation = transform.rotation;
                // Every child gets the same velocity, so the three fly in parallel.
                skill.GetComponent<LinearMovable>().velocity = dir * 16.5f;

                child.CheckDisposeDistance(maxAttackDistance);
            }
        }

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP = (int)info.nMP - (int)nCost;

        StartCoroutine(CheckDisposePoint());
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (!IsAllChildDone())
        {
            yield return null;
        }

        Release();
        Player.GetComponent<PlayerCtrl>().bUseSkill = false;
        SkillDispose();
    }
}
