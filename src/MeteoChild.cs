/*
 * Handles fireball hits. A HitPoint takes damage (1.5x on a critical) and ailments, and
 * ActionBeforeDispose is handed to ProcessHit. A wall ends the fireball at once.
 */
using UnityEngine;

public class MeteoChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool crit = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            if(crit)
            {
                dm = dm * 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose, crit);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if(collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if(collision.CompareTag("Stone"))
        {
            StoneBaseCtrl scrp = collision.gameObject.GetComponent<StoneBaseCtrl>();
            // A stone ends the fireball only when it reports so, but its state check always runs.
            if(scrp.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }
            scrp.CheckStateAndAction();
        }
    }
}
