/*
 * Chooses a cutscene from the stage number modulo 10. Remainder 5 is a single saw boss: it has a
 * short opening line, and after the fight the player and saw are frozen while the saw speaks, runs
 * away and the player answers. Remainder 0 places the saw and the hammer boss as Monsters[0] and
 * Monsters[1] around the player, hides both HP bars, plays their lines and the StartFont banner,
 * then restores everything. For other remainders neither ActionBeforeBattle nor ActionAfterBattle
 * starts a coroutine.
 */
using System.Collections;
using UnityEngine;

public class Stage4Cinematic : BossCinematic
{
    public override void SetStopAction()
    {
        // Unlike the other stages, this sets the flag to false on stages that are not multiples of
        // 10, so a stale true from an earlier stage is cleared.
        if ((int)AppData.nCurrentStageNum % 10 == 0)//每10關做Boss演出
        {
            AppData.bBossStopAction = true;

        }
        else
        {
            AppData.bBossStopAction = false;
        }
    }

    public override void ActionBeforeBattle()
    {
        // Checked first and returns, so a stage such as 15 runs only the saw opening; stage 20
        // falls through to the two-boss branch.
        if ((int)AppData.nCurrentStageNum % 10 == 5)//只有電鋸
        {
            // 各自演出(電鋸)
            StartCoroutine(ABB_OnlySaw());
            return;
        }

        if ((int)AppData.nCurrentStageNum % 10 == 0)//大關
        {
            // Both HP bars and both bosses are handled by index, so this branch needs at least two
            // entries in BossHPs and Monsters.
            BossHPs[0].SetActive(false);
            BossHPs[1].SetActive(false);
            Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.Status.Freeze_ActionFight;
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;
            Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.Status.Freeze;
            Monsters[1].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.Status.Freeze;
            main.Monsters.ForEach(m =>
            {
                if (m != null && m.activeSelf)
                {
                    m.GetComponent<MonsterBase>().CancelAllState();
                }
            });


            // 各自演出
            StartCoroutine(ABB());
        }
    }

    public override void ActionAfterBattle()
    {
        if ((int)AppData.nCurrentStageNum % 10 == 5)//只有電鋸
        {
            // Freezes the player and the saw before AAB_OnlySaw so nothing moves while the camera
            // is held on the saw.
            Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.Status.Freeze_ActionFight;
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;
            Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.Status.Freeze;
            bStopAction_After = true;
            main.Monsters.ForEach(m =>
            {
                if (m != null && m.activeSelf)
                {
                    m.GetComponent<MonsterBase>().CancelAllState();
                }
            });
            // 各自演出(電鋸)
            StartCoroutine(AAB_OnlySaw());
            return;
        }

        if ((int)AppData.nCurrentStageNum % 10 == 0)//大關
        {
            // 各自演出
            StartCoroutine(AAB());
        }
    }

    IEnumerator ABB_OnlySaw()//(電鋸)
    {
        //電鋸XD
        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Saw_Ment1"), 3f);
        yield return new WaitForSeconds(3f);
        AppData.bBossActionBeforeBattle = true;//給了演出開關
        // Besides the phase flag, this sets bCancelBoomAction, which only the saw-only opening
        // does.
        AppData.bCancelBoomAction = true;
    }

    IEnumerator ABB()
    {
        //角色暫停加強制聚焦
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;
        Player.GetComponent<PlayerCtrl>().Freeze(true);
        // Symmetric placement: the player sits below the origin and the bosses at x = -2.4 and
        // 2.4, y = 3, rotated -46 and -130 degrees toward the centre.
        Player.transform.position = new Vector3(0, -2.85f, 0);
        Player.transform.rotation = Quaternion.Euler(0, 0, 90);
        //定位
        Monsters[0].transform.position = new Vector3(-2.4f, 3f, 0);
        Monsters[0].transform.rotation = Quaternion.Euler(0, 0, -46);
        Monsters[1].transform.position = new Vector3(2.4f, 3f, 0);
        Monsters[1].transform.rotation = Quaternion.Euler(0, 0, -130);
        Camera.main.GetComponent<CamCtrl>().Stop(Vector2.zero, 6);

        //停
        yield return new WaitForSeconds(1.5f);

        //電鋸
        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Saw_Ment4"), 1.5f);
        yield return new WaitForSeconds(1.5f);
        //大鎚
        Monsters[1].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Hammer_Ment1"), 1.5f);
        yield return new WaitForSeconds(1.5f);

        //攝影機對準玩家
        Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f, false);
        yield return new WaitForSeconds(1.5f);
        StartFont.SetActive(true);
        StartFont.GetComponent<UIColorAction>().Play(true);
        yield return new WaitForSeconds(1f);
        StartFont.SetActive(false);
        //角色恢復
        Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.Status.Run;
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
        Player.GetComponent<PlayerCtrl>().Freeze(false);
        //怪物恢復
        Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.Status.Still;
        Monsters[1].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.Status.Still;
        //其它怪恢復
        main.Monsters.ForEach(m =>
        {
            if (m != null && m.activeSelf)
            {
                m.GetComponent<MonsterBase>().ResumeAllState();
            }
        });
        BossHPs[0].SetActive(true);
        BossHPs[1].SetActive(true);
        BossHPs[0].GetComponent<BossHP>().ReCheck();
        BossHPs[1].GetComponent<BossHP>().ReCheck();
        AppData.bBossActionBeforeBattle = true;
    }


    IEnumerator AAB_OnlySaw()
    {
        // The camera is held on the saw's current position, taken when the coroutine starts.
        Camera.main.GetComponent<CamCtrl>().Stop(Monsters[0].transform.position, 5f);
        //電鋸XD
        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Saw_Ment2"), 1.5f);
        yield return new WaitForSeconds(1.5f);
        Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Saw_Ment3"), 1.5f);
        // The wait after the second line is only 1 second, so RunAway is called 2.5 seconds in,
        // while that line may still be showing.
        yield return new WaitForSeconds(1f);
        Monsters[0].GetComponent<SawCtrl>().RunAway();
        yield return new WaitForSeconds(1f);
        // The camera switches to the player 1 second after RunAway, then the player's line plays
        // for 1.5 seconds.
        Camera.main.GetComponent<CamCtrl>().Stop(Player.transform.position, 10f);
        Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Pet_Ment15"), 1.5f);
        yield return new WaitForSeconds(1.5f);
    }

    IEnumerator AAB()
    {
        // The two-boss ending has no dialogue; it waits one frame and sets the flag.
        yield return null;
        AppData.bBossActionAfterBattle = true;//給了演出開關
    }
}
