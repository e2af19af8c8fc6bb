/*
 * Slows the player while they stand in lava and flags a burn warning on entry. On exit it restores
 * default run speed, and neither handler runs once AppData.bClearProc is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class LavaTrap : StageObjBaseCtrl
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !AppData.bClearProc)
        {
            SoundManager.Instance.Play("sfx_trap_10_lava_01");
            var obj = collision.gameObject;
            // The InLava coroutine starts only when the flag was clear, so entering again while
            // already flagged does not start a second copy.
            if (!obj.GetComponent<PlayerCtrl>().info.bInLava)
                obj.GetComponent<PlayerCtrl>().StartCoroutine("InLava");
            obj.GetComponent<PlayerCtrl>().info.bInLava = true;
            obj.GetComponent<PlayerCtrl>().info.bSlow = true;
            obj.GetComponent<PlayerCtrl>().info.fRunSpeed = obj.GetComponent<PlayerCtrl>().info.fSlowModeSpeed;

            // The burn warning is skipped when the player has no main scene.
            if (obj.GetComponent<PlayerCtrl>().GetMainScene() != null)
            {
                //화상(Burn)
                obj.GetComponent<PlayerCtrl>().GetMainScene().CautionDebuff_burn();
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !AppData.bClearProc)
        {
            var obj = collision.gameObject;
            obj.GetComponent<PlayerCtrl>().info.bInLava = false;
            obj.GetComponent<PlayerCtrl>().info.bSlow = true;
            // The speed goes back to default, but bSlow is left true.
            obj.GetComponent<PlayerCtrl>().info.fRunSpeed = obj.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
        }
    }
}
