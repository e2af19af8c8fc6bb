/*
 * Runs the cutscenes around the fight with the first boss in Monsters, and only when that boss has
 * a BossTolk child. ActionBeforeBattle freezes the player, the boss and every active monster,
 * hides the boss HP bar and starts ABB. ABB positions the player, holds the camera and plays
 * dialogue when AppData.bBossAction is set, or a shorter version when it is not. It then flashes
 * StartFont, lowers a wall and restores everything. ActionAfterBattle starts AAB for the closing
 * dialogue. Each coroutine ends by setting its AppData phase flag.
 */
using System.Collections;
using UnityEngine;

public class Stage10Cinematic : BossCinematic
{
    public override void SetStopAction()
    {
        // Only stages whose number is a multiple of 10 set the flag: stage 20 gives 0 and sets it,
        // while stage 15 gives 5 and leaves whatever value it already had.
        if ((int)AppData.nCurrentStageNum % 10 == 0)//每10關做Boss演出
        {
            AppData.bBossStopAction = true;
        }
    }

    public override void ActionBeforeBattle()
    {

        // The freeze below runs only for a boss with dialogue; otherwise ABB just waits one frame
        // and sets the flag.
        if (Monsters[0].GetComponentInChildren<BossTolk>() != null)
        {


            bStopAction_After = true;
            // The HP bar stays hidden for the whole cutscene and is shown again, with ReCheck, at
            // the end of both ABB branches.
            BossHPs[0].SetActive(false);
            Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.Status.Freeze_ActionFight;
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;
            Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.Status.Freeze;
            // Null and inactive entries are skipped; every monster cancelled here gets
            // ResumeAllState at the end of ABB, so the two loops must cover the same set.
            main.Monsters.ForEach(m =>
            {
                if (m != null && m.activeSelf)
                {
                    m.GetComponent<MonsterBase>().CancelAllState();
                }
            });
        }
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
            // The first DontAreas entry is fetched before any yield and later moved 6 units down
            // once the start banner has played.
            var wall = builder.DontAreas.Get(0);

            if (AppData.bBossAction)//運行演出
            {

                Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;//角色暫停加強制聚焦
                Player.GetComponent<PlayerCtrl>().Freeze(true);
                // The player is snapped to the origin and rotated 90 degrees so the camera stop at
                // (0, 2) frames the scene; the full version holds it with 11 and the short one
                // with 3.5.
                Player.transform.position = new Vector3(0, 0, 0);
                Player.transform.rotation = Quaternion.Euler(0, 0, 90);
                Camera.main.GetComponent<CamCtrl>().Stop(new Vector2(0, 2), 11);

                // Full version timing: 2 + 5 dialogue waits of 1.5 + 1.5 camera move + 1 banner =
                // 12 seconds before control returns.
                yield return new WaitForSeconds(2f);

                //角色對話
                Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Player_Ment1"), 1.5f);
                yield return new WaitForSeconds(1.5f);

                //Boss對話
                Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment1"), 1.5f);
                yield return new WaitForSeconds(1.5f);

                //Boss對話
                Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment2"), 1.5f);
                yield return new WaitForSeconds(1.5f);

                //角色對話
                Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Player_Ment2"), 1.5f);
                yield return new WaitForSeconds(1.5f);

                //Boss對話
                Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment3"), 1.5f);
                yield return new WaitForSeconds(1.5f);

                //攝影機對準玩家
                Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position,1.5f,false);
                yield return new WaitForSeconds(1.5f);
                StartFont.SetActive(true);
                StartFont.GetComponent<UIColorAction>().Play(true);
                yield return new WaitForSeconds(1f);
                StartFont.SetActive(false);
                var wall_pos = wall.transform.position;
                // The wall is lowered only after the banner is hidden, so the path opens just as
                // the player resumes running.
                wall.transform.position += new Vector3(0, -6, 0);
                //角色恢復
                Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.Status.Run;
                Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
                Player.GetComponent<PlayerCtrl>().Freeze(false);
                Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.Status.Still;
                //其他怪恢復
                main.Monsters.ForEach(m =>
                {
                    if (m != null && m.activeSelf)
                    {
                        m.GetComponent<MonsterBase>().ResumeAllState();
                    }
                });
                BossHPs[0].SetActive(true);
                BossHPs[0].GetComponent<BossHP>().ReCheck();
                // The flag is set last, after the HP bar is back, so it marks the end of the whole
                // sequence.
                AppData.bBossActionBeforeBattle = true;
            }
            else//不演出直接進行
            {
                Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;//角色暫停加強制聚焦
                Player.GetComponent<PlayerCtrl>().Freeze(true);
                Player.transform.position = new Vector3(0, 0, 0);
                Player.transform.rotation = Quaternion.Euler(0, 0, 90);
                Camera.main.GetComponent<CamCtrl>().Stop(new Vector2(0, 2), 3.5f);

                yield return new WaitForSeconds(2f);

                //攝影機對準玩家
                Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f, false);
                yield return new WaitForSeconds(1.5f);
                StartFont.SetActive(true);
                StartFont.GetComponent<UIColorAction>().Play(true);
                yield return new WaitForSeconds(1f);
                StartFont.SetActive(false);
                var wall_pos = wall.transform.position;
                wall.transform.position += new Vector3(0, -6, 0);
                //角色恢復
                Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.Status.Run;
                Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
                Player.GetComponent<PlayerCtrl>().Freeze(false);
                Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.Status.Still;
                //其他怪恢復
                main.Monsters.ForEach(m =>
                {
                    if (m != null && m.activeSelf)
                    {
                        m.GetComponent<MonsterBase>().ResumeAllState();
                    }
                });
                BossHPs[0].SetActive(true);
                BossHPs[0].GetComponent<BossHP>().ReCheck();
                AppData.bBossActionBeforeBattle = true;
            }
        }
        else
        {
            // Waits one frame before setting the flag, so the flag is never set in the same call
            // that started the coroutine.
            yield return null;
            AppData.bBossActionBeforeBattle = true;//給了演出開關
        }

    }


    IEnumerator AAB()
    {
        if (Monsters[0].GetComponentInChildren<BossTolk>() != null)
        {
            if (AppData.bBossAction)//運行演出
            {

                //攝影機對準玩家
                Player.transform.position = new Vector3(0, 0, 0);
                Player.transform.rotation = Quaternion.Euler(0, 0, 90);
                // Holds the camera on the player, just moved to the origin, before it pans to a
                // fixed point below.
                Camera.main.GetComponent<CamCtrl>().Stop(Player.transform.position, 0.5f);

                // The Vector3 is converted implicitly to a Vector2, keeping (0, -2.77).
                Vector2 dragon_focus = new Vector3(0, -2.77f, 0);//強制鎖定座標
                Camera.main.GetComponent<CamCtrl>().MoveTo(dragon_focus, 1.5f, true);
                yield return new WaitForSeconds(1.5f);

                Camera.main.GetComponent<CamCtrl>().Stop(dragon_focus, 2.5f);

                //Boss對話
                Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment4"), 1.5f);
                // Each wait is 2.5 seconds even though the line is shown with 1.5, leaving a gap
                // between lines; the full sequence takes 1.5 + 4 × 2.5 = 11.5 seconds.
                yield return new WaitForSeconds(2.5f);

                //角色對話
                Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Player_Ment3"), 1.5f);
                yield return new WaitForSeconds(2.5f);

                //Boss對話
                Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment5"), 2.5f);
                yield return new WaitForSeconds(2.5f);

                //角色對話

                Camera.main.GetComponent<CamCtrl>().Stop(Player.transform.position, 2.5f);
                Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Player_Ment4"), 1.5f);
                yield return new WaitForSeconds(2.5f);
            }
            else//不演出直接進行
            {
                // Without the cutscene there is still a one-second pause before the flag is set.
                yield return new WaitForSeconds(1f);
            }
        }
        else
        {
            yield return null;
        }
        // All three paths reach this line: after the dialogue, after the one-second pause, or
        // after a single frame when the boss has no BossTolk.
        AppData.bBossActionAfterBattle = true;//給了演出開關
    }
}
