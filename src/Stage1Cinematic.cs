/*
 * Before and after the battle, the first monster shows one localized line with a 3-second duration
 * if it has a BossTolk child. The coroutine then waits 3 seconds and sets the AppData flag for
 * that phase.
 */
using System.Collections;
using UnityEngine;

public class Stage1Cinematic : BossCinematic
{
    public override void ActionBeforeBattle()
    {
        
        // 各自演出
        StartCoroutine(ABB());
       
    }

    public override void ActionAfterBattle()
    {
        StartCoroutine(AAB());
    }

    IEnumerator ABB()
    {
        if (Monsters[0].GetComponentInChildren<BossTolk>() != null)
        {
            // 哥布林
            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_GBLRoad_Ment1"), 3f);
        }
        // The wait runs even when there is no BossTolk, so the flag is set 3 seconds after the
        // start either way.
        yield return new WaitForSeconds(3f);
        AppData.bBossActionBeforeBattle = true;//給了演出開關
    }
    IEnumerator AAB()
    {
        if (Monsters[0].GetComponentInChildren<BossTolk>() != null)
        {
            // 哥布林
            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_GBLRoad_Ment3"), 3f);
        }
        yield return new WaitForSeconds(3f);
        AppData.bBossActionAfterBattle = true;//給了演出開關
    }
}
