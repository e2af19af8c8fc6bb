/*
 * Fires two parallel projectiles from the player in the skill direction, mirrored to either side
 * by a rotated offset pattern. Fire aborts before spending MP when there is no direction or at
 * most 0.5 of range; otherwise it turns the player, launches children from a pool built on first
 * use, charges MP and starts CheckDisposePoint, which cleans up once IsAllChildDone is true.
 */
using System.Collections;
using UnityEngine;

public class TwiceAttack : SkillBaseCtrl
{
    public GameObject oriUsed;

    public override void Fire()
    {
        PlayerCtrl playerCtrl = Player.GetComponent<PlayerCtrl>();
        Vector2[] offsets = { new Vector2(0.05f, 0.2f), new Vector2(0.05f, -0.2f) };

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
            ChildPool.Init(2, oriUsed);
        }

        // Vector2.Angle only returns 0 to 180; mirroring for negative y gives the full circle,
        // e.g. (1,-1) gives 45, then 315.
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
                // Rotates the offset by the fire angle: firing left (cos -1, sin 0) turns (0.05,
                // 0.2) into (-0.05, -0.2), so the pair stays mirrored across the path.
                float offsetX = cos * offsets[i].x - sin * offsets[i].y;
                float offsetY = sin * offsets[i].x + cos * offsets[i].y;

                TwiceAttackChild child = skill.GetComponent<TwiceAttackChild>();
                child.SetParentInfo(Player, ChildPool, this, Ctrl);

                skill.transform.position = transform.position + new Vector3(offsetX, offsetY, 0f);
                skill.transform.rotation = transform.rotation;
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
