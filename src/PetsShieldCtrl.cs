/*
 * Shield absorbs enemy bullets, counting hits and hiding itself with a break sound once the count
 * reaches nMaxCount.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class PetsShieldCtrl : MonoBehaviour
{
    public int nCount;
    public int nMaxCount = 1;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("EnemyBullet"))
        {
            nCount++;

            // With the default nMaxCount of 1, the first bullet breaks it.
            if (nCount >= nMaxCount)
            {
                SoundManager.Instance.Play("sfx_skill_water_shield_break_01");
                gameObject.SetActive(false);
            }

        }
    }
}
