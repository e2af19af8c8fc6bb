/*
 * A trap that starts a one-second stop sequence on any trigger entry outside the clear phase. For
 * the player, Before plays a sound, and when auto mode is off it zeroes movement and shows a
 * debuff caution. After then restores movement.
 */
using System.Collections;
using UnityEngine;

public class Wep : StageObjBaseCtrl
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (AppData.bClearProc == false)
        {
            // Each entry starts its own coroutine, so overlapping entries each restore movement
            // one second after they began.
            StartCoroutine(HeyStop(collision));
        }
    }

    void Before(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            SoundManager.Instance.Play("sfx_stage_trap_01");

            GameObject obj = collision.gameObject;
            if (AppData.bAutoMode == false)
            {
                obj.GetComponent<PlayerCtrl>().info.vDir = Vector2.zero;
                obj.GetComponent<PlayerCtrl>().info.vMoveDir = Vector2.zero;
                obj.GetComponent<PlayerCtrl>().info.bMove = false;
                obj.GetComponent<PlayerCtrl>().info.fRunSpeed = 0f;
                obj.GetComponent<PlayerCtrl>().GetMainScene().CautionDebuff_wep();
            }
        }
    }
    void After(Collider2D collision) 
    {
        if (collision.CompareTag("Player"))
        {
            GameObject obj = collision.gameObject;
            if (AppData.bAutoMode == false)
            {
                obj.GetComponent<PlayerCtrl>().info.bMove = true;
                // Run speed goes back to the default mode speed, not to the value it had before
                // the stop.
                obj.GetComponent<PlayerCtrl>().info.fRunSpeed = obj.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
            }
        }
    }
    IEnumerator HeyStop(Collider2D collision) 
    {
        Before(collision);
        yield return new WaitForSeconds(1f);
        After(collision);
    }
}
