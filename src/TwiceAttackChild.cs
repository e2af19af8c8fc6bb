/*
 * Handles a twice-attack projectile's trigger hits: HitPoint targets take skill damage, Wall and
 * RobyStone end the projectile, and a Stone may end it; other tags are ignored.
 */
using UnityEngine;

public class TwiceAttackChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            HitPoint hitPoint = collision.GetComponent<HitPoint>();
            float damage = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool isCritical = AppData.IsPlayerCriticalAttack(hitPoint.Owner, Ctrl.Player);
            // A critical hit deals 1.5 times damage, e.g. 40 becomes 60.
            if (isCritical)
                damage *= 1.5f;

            hitPoint.ProcessHit(Ctrl.Player, damage, ActionBeforeDispose, isCritical);
        }
        else if (collision.CompareTag("Wall") || collision.CompareTag("RobyStone"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            // The stone decides whether the projectile ends; its own action runs either way, after
            // that check.
            if (stone.CheckBulletDispose())
                ActionBeforeDispose();

            stone.CheckStateAndAction();
        }
    }
}
