/*
 * While the player is inside the water, it sets their run speed to the slow value and raises
 * bSlow. On exit it restores the default speed and clears the flag. Each entry increments the
 * player's nFallRiverCount.
 */
using UnityEngine;
using DG.Tweening;

public class River : StageObjBaseCtrl
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            GameObject Player = collision.gameObject;

            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fSlowModeSpeed;
            Player.GetComponent<PlayerCtrl>().info.bSlow = true;
            Player.GetComponent<PlayerCtrl>().nFallRiverCount += 1;
            //임시 사운드
            SoundManager.Instance.Play("sfx_trap_4_water_01");

            // The equality test means only the third entry plays the reward sound and prints the
            // hidden message; later entries do not.
            if(Player.GetComponent<PlayerCtrl>().nFallRiverCount == 3)
            {
                SoundManager.Instance.Play("sfx_hidden_reward_01");
                Player.GetComponent<PlayerCtrl>().GetMainScene().PrintHidden(LocalizedDiscription.GetDiscript("disc_Hidden_Ment2"));
            }

            Player.GetComponent<PlayerCtrl>().GetMainScene().CautionDebuff_slow();

        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            GameObject Player = collision.gameObject;
            // Exit restores fDefaultModeSpeed, not whatever speed the player had before entering.
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
            Player.GetComponent<PlayerCtrl>().info.bSlow = false;
        }
    }
}
