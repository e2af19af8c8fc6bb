/*
 * Before and after the battle, the first monster shows one localized line with a 3-second duration
 * if it has a BossTolk child, and each coroutine then sets its AppData phase flag.
 */
using System.Collections;
using UnityEngine;

public class Stage5Cinematic : BossCinematic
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
            //獨眼巨人
            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Cyclops_Ment1"), 3f);
        }
        // Only one frame passes before the flag is set, so the opening line can still be on screen
        // when the next phase begins.
        yield return null;
        AppData.bBossActionBeforeBattle = true;//給了演出開關
    }
    IEnumerator AAB()
    {
        if (Monsters[0].GetComponentInChildren<BossTolk>() != null)
        {
            //獨眼巨人
            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Cyclops_Ment3"), 3f);
        }
        // After the battle, the full 3-second wait runs before the flag is set.
        yield return new WaitForSeconds(3f);
        AppData.bBossActionAfterBattle = true;//給了演出開關
    }
}
