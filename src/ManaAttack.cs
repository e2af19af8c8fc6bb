/*
 * Fires a single projectile along the skill direction and tracks how far it travels from its
 * starting point. Fire resolves the direction and places the projectile just ahead of the player.
 * Copies at odd indexes in Ctrl.pool are flipped, and the projectile is launched, charged for and
 * given CheckDisposePoint. Trigger contacts or reaching the range both clear the player's
 * bUseSkill and dispose the projectile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManaAttack : SkillBaseCtrl
{
    /// <summary>
    /// The launch point, kept for range checks.
    /// </summary>
    private Vector2 vStart;

    public override void Fire()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();

        vSkillFireDir = ctrl.info.vMoveDir;

        vSkillFireDir = ctrl.GetSkillDir_2(vSkillFireDir);
        // With no direction, the skill ends without cost and without calling Release.
        if (vSkillFireDir == Vector2.zero)
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(ctrl.info.vDir);

        // The projectile starts 0.05 units ahead of the player along the normalized direction;
        // firing along (3,4) adds (0.03, 0.04).
        vStart = Player.transform.position + (Vector3)vSkillFireDir.normalized * 0.05f;
        transform.position = vStart;
        // Odd pool indexes turn 180 degrees about x, mirroring the sprite; index 3 is flipped and
        // index 2 is not.
        transform.rotation = Quaternion.Euler(Ctrl.pool.IndexOf(gameObject) % 2 == 0 ? 0 : 180, 0, 0) * GetSkillRotation();

        GetComponent<LinearMovable>().velocity = vSkillFireDir * 16;

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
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

            // ProcessHit receives a callback that clears bUseSkill and disposes this projectile.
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

            // bUseSkill is cleared even when the stone lets the projectile continue.
            if (stone.CheckBulletDispose()) SkillDispose();
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;

            stone.CheckStateAndAction();
        }
    }


    public override IEnumerator CheckDisposePoint()
    {
        // The range is read once, when the coroutine starts.
        float rng = Player.GetComponent<PlayerCtrl>().GetMaxAttackDistance(vSkillFireDir);

        while (true)
        {
            // Distance is measured from vStart, not the player: with vStart (0,0), position
            // (3.1,0) and rng 3, the projectile is disposed.
            if (Vector2.Distance(vStart, transform.position) >= rng)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }

            // A range of 0.5 or less ends the skill on the first frame this branch is reached.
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
