/*
 * Decides what a water ball does on contact. Hit points receive damage and the skill's status
 * ailment, walls dispose the ball, and stones dispose it only when CheckBulletDispose returns
 * true.
 */
using UnityEngine;

public class WaterBallChild : SkillChildBase
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float ndm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            var hit = collision.GetComponent<HitPoint>();
            bool bcri = AppData.IsPlayerCriticalAttack(hit.Owner, Ctrl.Player);
            if (bcri)
            {
                // Critical hits multiply damage by 1.5, so 50 becomes 75.
                ndm *= 1.5f;
            }

            hit.ProcessHit(Ctrl.Player, ndm, ActionBeforeDispose, bcri);
            hit.ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl obj = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if(obj.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }
            // Stones react to every contact, even ones that do not end the ball.
            obj.CheckStateAndAction();
        }
    }

}
