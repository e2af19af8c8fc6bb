/*
 * Damages the player when they touch a monster's weapon trigger; the trigger's parent must carry
 * MonsterBase. A touch counts only while that parent is in ATTACK, and leaving the trigger drops
 * the parent back to IDLE.
 */
using UnityEngine;



public class MonsterWeapon : MonoBehaviour
{
    private void        OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Player"))
        {
            GameObject     player = collision.gameObject;
            GameObject     caller = transform.parent.gameObject;
            if(player && caller && caller.GetComponent<MonsterBase>() && caller.GetComponent<MonsterBase>().info.nState == (int)MonsterBase.eMONN_STATE.ATTACK)
            {
                // Damage is applied once per trigger entry, not on every frame of contact; for
                // example, fHP 100 and fAtt 10 leave 90.
                player.GetComponent<PlayerCtrl>().info.fHP = player.GetComponent<PlayerCtrl>().info.fHP - caller.GetComponent<MonsterBase>().info.fAtt;
                player.GetComponent<PlayerCtrl>().HitAnim();
            }
        }
    }



    private void        OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            GameObject     caller      = transform.parent.gameObject;
            if(caller)
            {
                if(caller.GetComponent<MonsterBase>() && caller.GetComponent<MonsterBase>().info.nState == (int)MonsterBase.eMONN_STATE.ATTACK)
                {
                    // Because the attack ends on exit, entering again during the same swing deals
                    // no more damage.
                    caller.GetComponent<MonsterBase>().info.nState = (int)MonsterBase.eMONN_STATE.IDLE;
                }
            }
        }
    }

}
