/*
 * Fires one projectile that is itself the moving skill object and disposes it on impact or after
 * travelling the player's maximum attack distance. Fire aims, starts just ahead of the player,
 * sets a velocity of 16 along the direction, charges MP, and starts the range-checking coroutine.
 * Every dispose path also clears the player's bUseSkill flag.
 */
using System.Collections;
using UnityEngine;

public class BasicAttack : SkillBaseCtrl {

    /// <summary>
    /// This is the launch point that CheckDisposePoint measures the travelled distance from.
    /// </summary>
    private Vector2 vStart;

    public override void Fire() {

        PlayerCtrl p_ctrl = Player.GetComponent<PlayerCtrl>();

        vSkillFireDir = p_ctrl.info.vMoveDir;

        vSkillFireDir = p_ctrl.GetSkillDir_2(vSkillFireDir);

        // There are no child pools here, so the abort only clears the flag and disposes, with no
        // Release.
        if (vSkillFireDir == Vector2.zero)
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;

            SkillDispose();

            return;
        }

        p_ctrl.info.vDir = vSkillFireDir;

        p_ctrl.CalcRotationFromVector(p_ctrl.info.vDir);

        // The start sits 0.01 units ahead of the player along the normalized direction.
        vStart = Player.transform.position + (Vector3)vSkillFireDir.normalized * 0.01f;
        transform.position = vStart;

        transform.rotation = GetSkillRotation();

        GetComponent<LinearMovable>().velocity = vSkillFireDir * 16.0f;

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP = info.nMP - nCost;

        StartCoroutine(CheckDisposePoint());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Player, this);

            bool isCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);

            if (isCritical)
            {
                dm *= 1.5f;
            }

            // ProcessHit receives this lambda as the callback that clears the flag and disposes
            // the projectile.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, () => {

                Player.GetComponent<PlayerCtrl>().bUseSkill = false;

                SkillDispose();
                return;

            }, isCritical);
        }
        else
        {
            if (collision.CompareTag("RobyStone"))
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                return;
            }
            if (collision.CompareTag("Wall"))
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                return;
            }
            if (collision.CompareTag("Stone"))
            {
                StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();

                // If the stone does not consume the projectile, it keeps flying, but bUseSkill is
                // still cleared.
                if (stone.CheckBulletDispose())
                {
                    SkillDispose();
                }

                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                stone.CheckStateAndAction();
            }
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        // The range is read once when the coroutine starts, not every frame.
        float rng = Player.GetComponent<PlayerCtrl>().GetMaxAttackDistance(vSkillFireDir);

        while (true)
        {
            if (Vector2.Distance(vStart, transform.position) >= rng)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;

                SkillDispose();

                break;
            }

            // StartCoroutine runs up to the first yield immediately, so a range of 0.5 or less
            // disposes during Fire itself. For example, with a range of 0.3 the travelled distance
            // is still 0, so the first check fails and this one disposes.
            if (rng <= 0.5f)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;

                SkillDispose();

                break;
            }

            yield return null;
        }
    }
}
