/*
 * Handles one projectile's trigger contacts by tag. A HitPoint is damaged and given
 * ActionBeforeDispose as its callback. A Wall or RobyStone ends the projectile at once. A Stone
 * ends it only when the stone says so, and the stone is always told to act. Other tags are
 * ignored.
 */
using UnityEngine;

public class FourthAttackChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool critical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            // Critical hits scale damage by 1.5, so 100 becomes 150.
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
            // CheckStateAndAction below runs whether or not this projectile is disposed.
            if (stone.CheckBulletDispose()) ActionBeforeDispose();

            stone.CheckStateAndAction();
        }
    }
}
