/*
 * Applies a landed fireball's blast to a player who enters its circle, using the attack value of
 * the monster that owns the parent RedDragonsCoco. Wall contacts pass the first test but do
 * nothing further.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RedDragonsCocoArea : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") || collision.CompareTag("Wall"))
        {
            GameObject owner = collision.gameObject;
            
            if (collision.CompareTag("Player") && !(bool)AppData.bClearProc)
            {
                PlayerCtrl.PlayerInfo playerInfo = owner.GetComponent<PlayerCtrl>().info;
                float dmg = (float)transform.parent.gameObject.GetComponent<RedDragonsCoco>().owner.GetComponent<MonsterBase>().info.fAtt;
                playerInfo.fHP = (ObscuredFloat)((float)playerInfo.fHP - dmg);
                owner.GetComponent<PlayerCtrl>().HitAnim();
                if (!(bool)AppData.bClearProc)
                {
                    // Shakes the main camera through its CamCtrl after each hit on the player.
                    Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, 0.25f, 0.1f);
                }
            }
        }
    }
}
