/*
 * Takes one HP from a Player-tagged collider on each trigger entry, with a sound and hit
 * animation, unless the stage clear is in progress.
 */
using UnityEngine;

public class GroundThronChild : MonoBehaviour
{

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Player") && !AppData.bClearProc) {
            GameObject target = collision.gameObject;
            SoundManager.Instance.Play("sfx_stage_trap_01");
            target.GetComponent<PlayerCtrl>().info.fHP --;
            target.GetComponent<PlayerCtrl>().HitAnim();
        }
    }
}
