/*
 * Handles a water bomb fragment's collisions much like the wind bullet. The difference is that
 * damage comes from the player's base damage instead of the skill's, is always multiplied by 1.5
 * and is never reported as critical. Walls end the fragment at once, while stones end it only if
 * CheckBulletDispose returns true.
 */
using UnityEngine;

public class WaterBoomChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // Skill DM
            float dm = AppData.GetPlayerDm(Ctrl.Player);
            dm *= 1.5f;
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, () => { ActionBeforeDispose(); }, false);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, this.Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl sboj = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (sboj.CheckBulletDispose())
                ActionBeforeDispose();
            sboj.CheckStateAndAction();
        }
    }
}
