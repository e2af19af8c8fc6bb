/*
 * On player contact, unless AppData.bClearProc is set, it locks the player's skills for five
 * seconds and shows the lock-skill caution.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SkillLockTrap : StageObjBaseCtrl
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player")&& AppData.bClearProc==false)
        {
            SoundManager.Instance.Play("sfx_trap_6and9_01");
            GameObject Player = collision.gameObject;
            // Each entry starts its own timer. If the player enters at 0 s and again at 3 s, the
            // first timer clears the lock at 5 s.
            StartCoroutine(SkillLock(collision));
        }
    }

    IEnumerator SkillLock(Collider2D collision)
    {
        GameObject Player = collision.gameObject;
        Player.GetComponent<PlayerCtrl>().info.bSkillLock = true;

        Player.GetComponent<PlayerCtrl>().GetMainScene().CautionDebuff_lockskill();

        yield return new WaitForSeconds(5);
        Player.GetComponent<PlayerCtrl>().info.bSkillLock = false;

    }
}
