/*
 * Hurts a player whose collider enters the tail while also touching the Area polygon collider.
 * This check reads neither bTail nor AppData.bClearProc.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RedDragonTailCtrl : MonoBehaviour
{
    public GameObject Area;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && collision.IsTouching(Area.GetComponent<PolygonCollider2D>()))
        {
            GameObject owner = collision.gameObject;

            if ((int)owner.GetComponent<PlayerCtrl>().info.nState != 32)
            {
                PlayerCtrl.PlayerInfo playerInfo = owner.GetComponent<PlayerCtrl>().info;
                float dmg = owner.GetComponent<PlayerCtrl>().info.fMaxHP;
                // One hit removes fMaxHP, so fMaxHP 100 taken from fHP 60 leaves -40.
                playerInfo.fHP = (ObscuredFloat)((float)playerInfo.fHP - dmg);
                owner.GetComponent<PlayerCtrl>().HitAnim();
            }
        }
    }
}
