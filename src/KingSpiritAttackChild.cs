/*
 * Handles trigger contacts for one KingSpirit projectile. A HitPoint takes player skill damage,
 * 1.5 times on a critical, and receives ActionBeforeDispose as its callback. A Wall or RobyStone
 * ends the shot at once. A Stone ends it only when CheckBulletDispose agrees, and the stone acts
 * either way.
 */
using UnityEngine;

public class KingSpiritAttackChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool critical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            // A critical hit turns 80 damage into 120.
            if (critical) dm *= 1.5f;

            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose, critical);
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("RobyStone"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            var stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            // Even when the shot survives, the stone still runs CheckStateAndAction.
            if (stone.CheckBulletDispose()) ActionBeforeDispose();

            stone.CheckStateAndAction();
        }
    }
}
