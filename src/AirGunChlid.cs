/*
 * Handles a wind bullet's collisions. On an enemy hit point it deals the parent skill's damage,
 * raised to 1.5 times on a critical roll, and passes ActionBeforeDispose to ProcessHit as a
 * callback. Walls end the bullet at once, while stones end it only when CheckBulletDispose says
 * so.
 */
using UnityEngine;

public class AirGunChlid : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // Skill DM
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            if (bCritical)
            {
                dm *= 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, () => { ActionBeforeDispose(); }, bCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, this.Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if(collision.CompareTag("Stone"))
        {
            StoneBaseCtrl sboj = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (sboj.CheckBulletDispose())
                ActionBeforeDispose();
            // Runs on every stone contact, whether or not the bullet was ended just above.
            sboj.CheckStateAndAction();
        }
    }
}
