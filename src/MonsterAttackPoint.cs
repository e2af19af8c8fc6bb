/*
 * Trigger on a monster's child object. When the player enters it while the parent monster's
 * info.nState is 2, the player loses HP equal to the parent's fAtt and plays the hit animation.
 */
using UnityEngine;

public class MonsterAttackPoint : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            GameObject to = collision.gameObject;
            GameObject parent = transform.parent.gameObject;
            if ((int)parent.GetComponent<MonsterBase>().info.nState == 2)
            {
                PlayerCtrl.PlayerInfo pInfo = to.GetComponent<PlayerCtrl>().info;

                pInfo.fHP = pInfo.fHP - parent.GetComponent<MonsterBase>().info.fAtt;

                to.GetComponent<PlayerCtrl>().HitAnim();
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            GameObject parent = transform.parent.gameObject;
            // When the player leaves while the state is still 2, the state is reset to 0.
            if ((int)parent.GetComponent<MonsterBase>().info.nState == 2)
            {
                parent.GetComponent<MonsterBase>().info.nState = 0;
            }
        }
    }
}
