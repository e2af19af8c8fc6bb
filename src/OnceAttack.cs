/*
 * Fires one projectile along the skill direction from just ahead of the player. It ends on a
 * HitPoint callback, a RobyStone, a Wall, a stone that asks for disposal, or when it has travelled
 * the player's maximum attack distance. Fire resolves and stores the direction, records the start
 * point and launches at speed factor 16. Each ending clears bUseSkill and calls SkillDispose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnceAttack : SkillBaseCtrl
{
    private Vector2 vStart;

    public override void Fire()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();

        vSkillFireDir = ctrl.info.vMoveDir;

        vSkillFireDir = ctrl.GetSkillDir_2(vSkillFireDir);
        // A zero direction ends the skill before launch and before MP is charged.
        if (vSkillFireDir == Vector2.zero)
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(ctrl.info.vDir);

        // The start is 0.05 along the normalized direction; aiming at (0,2) starts 0.05 above the
        // player.
        vStart = Player.transform.position + (Vector3)vSkillFireDir.normalized * 0.05f;
        transform.position = vStart;
        transform.rotation = GetSkillRotation();

        GetComponent<LinearMovable>().velocity = vSkillFireDir * 16;

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        // MP is charged only after a successful launch.
        info.nMP -= nCost;

        StartCoroutine(CheckDisposePoint());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Player, this);
            bool critical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if (critical) dm *= 1.5f;

            // The disposal callback is left to ProcessHit to invoke.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, () =>
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
            }, critical);
        }
        else if (collision.CompareTag("RobyStone"))
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
        }
        else if (collision.CompareTag("Wall"))
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            var stone = collision.gameObject.GetComponent<StoneBaseCtrl>();

            // Only a stone whose CheckBulletDispose returns true ends the shot, but bUseSkill is
            // cleared either way.
            if (stone.CheckBulletDispose()) SkillDispose();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;

            stone.CheckStateAndAction();
        }
    }


    public override IEnumerator CheckDisposePoint()
    {
        // Range is read once, when the coroutine starts.
        float rng = Player.GetComponent<PlayerCtrl>().GetMaxAttackDistance(vSkillFireDir);

        while (true)
        {
            // The distance from the launch point is checked every frame; with a range of 4 the
            // shot ends once it is 4 units from vStart.
            if (Vector2.Distance(vStart, transform.position) >= rng)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }

            // A range of 0.5 or less ends the skill after launch on the first pass.
            if (rng <= 0.5)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }
            yield return null;
        }
    }
}
