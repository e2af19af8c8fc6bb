/*
 * Takes one HP from the player on each entry while no clear is in progress and plays the hit
 * animation.
 */
using UnityEngine;

public class Rasor : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        var obj = collision.gameObject;
        if (collision.CompareTag("Player") && !AppData.bClearProc) //체력감소
        {
            PlayerCtrl.PlayerInfo tInfo = obj.GetComponent<PlayerCtrl>().info;
            // There is no clamp here, so HP can drop below zero.
            tInfo.fHP--;
            obj.GetComponent<PlayerCtrl>().HitAnim();
        }
    }

}
