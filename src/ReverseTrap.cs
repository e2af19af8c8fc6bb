/*
 * When the player touches this trap, it plays a sound and sets the player's info.bRev flag for
 * three seconds, unless the flag is already set. It also shows the reverse caution whenever the
 * player has a main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ReverseTrap : StageObjBaseCtrl
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            SoundManager.Instance.Play("sfx_trap_6and9_01");
            GameObject Player = collision.gameObject;

            // A new timer starts only when the player is not already reversed, so re-entering does
            // not extend the three seconds. The caution still shows on each entry.
            if(!Player.GetComponent<PlayerCtrl>().info.bRev)
            {
                StartCoroutine(ReverseMode(collision));
            }

            if(Player.GetComponent<PlayerCtrl>().GetMainScene() != null)
            {
                Player.GetComponent<PlayerCtrl>().GetMainScene().CautionDebuff_reverse();
            }
        }
    }

    IEnumerator ReverseMode(Collider2D collision)
    {
        GameObject Player = collision.gameObject;
        Player.GetComponent<PlayerCtrl>().info.bRev = true;
        yield return new WaitForSeconds(3);
        Player.GetComponent<PlayerCtrl>().info.bRev = false;
    }

}
