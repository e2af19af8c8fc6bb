/*
 * Resolves collisions for one projectile of the three-way attack. On a HitPoint it computes skill
 * damage for the owning player, multiplies it by 1.5 on a critical, and passes ActionBeforeDispose
 * to ProcessHit as the callback. Walls and RobyStones end the projectile immediately. A Stone ends
 * it only when CheckBulletDispose says so, and the stone's CheckStateAndAction runs in either
 * case.
 */
using UnityEngine;

public class AngelAttackChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);

            // The critical check compares the hit target's owner with the player.
            bool isCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);

            if (isCritical)
            {
                dm *= 1.5f;
            }

            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose, isCritical);
        }
        else
        {
            if (collision.CompareTag("Wall"))
            {
                ActionBeforeDispose();
            }
            if (collision.CompareTag("RobyStone"))
            {
                ActionBeforeDispose();
            }
            if (collision.CompareTag("Stone"))
            {
                StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();

                if (stone.CheckBulletDispose())
                {
                    ActionBeforeDispose();
                }

                stone.CheckStateAndAction();
            }
        }
    }
}
