/*
 * Lets the dragon's tail zone hit a player who enters it while the dragon's bTail is set and
 * AppData.bClearProc is not.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RedDragonTailAreaCtrl : MonoBehaviour
{
    public GameObject Dragon;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && Dragon.GetComponent<RedDragonCtrl>().bTail && !(bool)AppData.bClearProc)
        {
            GameObject owner = collision.gameObject;

            // Players whose nState equals 32 take no damage.
            if ((int)owner.GetComponent<PlayerCtrl>().info.nState != 32)
            {
                PlayerCtrl.PlayerInfo playerInfo = owner.GetComponent<PlayerCtrl>().info;
                float dmg = owner.GetComponent<PlayerCtrl>().info.fMaxHP;
                // Subtracts the full fMaxHP, so fHP 80 with fMaxHP 100 drops to -20.
                playerInfo.fHP = (ObscuredFloat)((float)playerInfo.fHP - dmg);
                owner.GetComponent<PlayerCtrl>().HitAnim();
            }
        }
    }
}
