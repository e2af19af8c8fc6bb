/*
 * Runs the tutorial boss lead-in with no dialogue. The stop flag is always set and the HP bar is
 * hidden; after 2 seconds the first tutobuilder DontAreas object drops 6 units, the player is set
 * to Run and the bar returns.
 */
using System.Collections;
using UnityEngine;

public class TutorialCinematic : BossCinematic {
    public override void SetStopAction() {
        AppData.bBossStopAction = true;
    }

    public override void ActionBeforeBattle() {
        bStopAction_After = true;

        BossHP.SetActive(false);
        StartCoroutine(ABB());
    }

    public override void ActionAfterBattle() {
        StartCoroutine(AAB());
    }

    IEnumerator ABB() {
        GameObject wall = tutobuilder.DontAreas.Get(0);

        Player.transform.position = new Vector3(0, -4f, 0);
        Player.transform.rotation = Quaternion.Euler(0, 0, 90);
        yield return new WaitForSeconds(2f);

        wall.transform.position = wall.transform.position + new Vector3(0, -6, 0);
        
        Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.EState.Run;

        BossHP.SetActive(true);
        BossHP.GetComponent<BossHP>().ReCheck();

        AppData.bBossActionBeforeBattle = true;
    }

    IEnumerator AAB() {
        // A fixed one-second delay comes before the after-battle flag.
        yield return new WaitForSeconds(1f);
        AppData.bBossActionAfterBattle = true;
    }
}
