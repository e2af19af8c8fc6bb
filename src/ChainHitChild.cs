/*
 * Applies a chain hit when this collider touches a HitPoint. Damage is the player's base damage
 * times the ChainLighting damage ratio, then cut by the number of links the chain made, then
 * raised 1.5x on a critical, and status ailments follow the hit.
 */
using UnityEngine;

public class ChainHitChild : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("HitPoint"))
        {
            // The ChainLighting sits on the grandparent, so this component must be two levels
            // below it.
            GameObject Root = transform.parent.parent.gameObject;
            SkillCtrl Ctrl = Root.GetComponent<ChainLighting>().Ctrl;
            float damage = 1f;
            float dm = AppData.GetPlayerDm(Ctrl.Player) * Root.GetComponent<ChainLighting>().fDamageRatio;

            bool crit = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            // Counts other than 1 to 3 keep the factor at 1. For example, a base of 60 at count 2
            // gives 36, or 54 on a critical.
            switch(Root.GetComponent<ChainLighting>().nCurrentCount)
            {
                case 1:
                    {
                        damage = 1f;
                    }
                    break;
                case 2:
                    {
                        damage = 0.6f;
                    }
                    break;
                case 3:
                    {
                        damage = 0.5f;
                    }
                    break;
            }
            dm *= damage;

            if(crit)
            {
                dm = dm * 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, null, crit);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Root.GetComponent<ChainLighting>().eStatusAilmentsType, Root.GetComponent<ChainLighting>().nStep);
        }
    }
}
