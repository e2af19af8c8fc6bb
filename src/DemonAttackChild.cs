/*
 * Handles collisions for one shot of the five-shot line: it damages hit points, ends on walls and
 * RobyStone, and lets each stone decide whether the shot passes through.
 */
using UnityEngine;

public class DemonAttackChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("HitPoint"))
        {
            var dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);

            var bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);

            if (bCritical)
            {
                // A critical hit scales damage by 1.5; for example, 40 becomes 60.
                dm *= 1.5f;
            }

            // The shot is not removed here; that waits for the callback given to ProcessHit.
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, () =>
            {
                ActionBeforeDispose();
            }, bCritical);
        }
        else if (collision.CompareTag("Wall") || collision.CompareTag("RobyStone"))
        {
            // Wall and RobyStone both end the shot at once, with no call on the collider's
            // components.
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl obj = collision.gameObject.GetComponent<StoneBaseCtrl>();

            //1/3 ハト石は素通りする
            if (obj.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }
            
            // This runs on every stone contact, whether or not the shot was removed above.
            obj.CheckStateAndAction();
        }
    }
}
