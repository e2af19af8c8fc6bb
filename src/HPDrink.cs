/*
 * Heals the player on contact by a random amount that depends on the potion upgrade step, then
 * hides itself and comes back later near where it started. Start records the spawn point, the
 * trigger applies the heal, turns off the sprite and collider and starts the respawn coroutine,
 * which turns them back on after the delay.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HPDrink : StageObjBaseCtrl
{
    #region VARIABLE
    public float fReSpawnTimer = 10f;

    Vector2 oriPos;

    #region STATIC DATA
    //강화 단계
    int[] nMins = { 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6 };
    int[] nMaxs = { 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10 };
    #endregion
    #endregion

    #region UNITY LOGIC
    void Start()
    {
        oriPos = transform.position;
    }
    
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            SoundManager.Instance.Play("sfx_stage_drink_01");
            var obj = collision.gameObject;

            int nMin = nMins[AppData.nUpgradeHPPotionStep];
            int nMax = nMaxs[AppData.nUpgradeHPPotionStep];
            // The integer Random.Range excludes its max, so this yields nMin to nMax inclusive; at
            // step 0, Range(0, 5) gives 0 to 4, and adding 1 gives 1 to 5.
            int nHeal = Random.Range(nMin - 1, nMax) + 1;

            obj.GetComponent<PlayerCtrl>().info.fHP = Mathf.Min((float)obj.GetComponent<PlayerCtrl>().info.fMaxHP, (float)obj.GetComponent<PlayerCtrl>().info.fHP + nHeal);
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<BoxCollider2D>().enabled = false;
            StartCoroutine(AutoReSpwanProc());
        }
    }

    IEnumerator AutoReSpwanProc()
    {
        yield return new WaitForSeconds(fReSpawnTimer);

        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<BoxCollider2D>().enabled = true;
        // The offset is taken from the recorded start point, not the current position, so repeated
        // respawns stay within 5 units of it.
        transform.position = new Vector3(oriPos.x + Random.Range(-5f, 5f), oriPos.y + Random.Range(-5f, 5f), 0f);
    }
    #endregion

}
