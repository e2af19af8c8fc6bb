/*
 * Collision handling for one child arrow: hit points take damage and status ailments, walls end
 * the arrow, and stones decide whether it stops.
 */
using UnityEngine;

public class FireArrowChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float damage = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool bIsCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);

            // A critical hit multiplies damage by 1.5, e.g. 20 becomes 30.
            if (bIsCritical)
                damage *= 1.5f;

            // ActionBeforeDispose is handed to ProcessHit rather than called here.
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, damage, ActionBeforeDispose, bIsCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
            return;
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl t_stone = collision.gameObject.GetComponent<StoneBaseCtrl>();

            // The arrow stops only if the stone says so, but the stone's own action runs either
            // way.
            if (t_stone.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }

            t_stone.CheckStateAndAction();
        }
    }
}
