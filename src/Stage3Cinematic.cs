/*
 * Runs the cutscenes around the first boss when it has a BossTolk child. ActionBeforeBattle
 * freezes the player, the boss and every active monster and hides the HP bar. ABB then places both
 * characters facing each other, plays two lines, flashes StartFont and restores everything before
 * setting the before-battle flag. AAB shows one closing line, waits 3 seconds and sets the
 * after-battle flag.
 */
using System.Collections;
using UnityEngine;

public class Stage3Cinematic : BossCinematic
{
    public override void SetStopAction()
    {
        // Sets the flag only when the stage number is a multiple of 10 (for example 30); other
        // stages leave it unchanged.
        if ((int)AppData.nCurrentStageNum % 10 == 0)//每10關做Boss演出
        {
            AppData.bBossStopAction = true;
        }
    }

    public override void ActionBeforeBattle()
    {
        
        // Run speed is not zeroed here because ABB does it on its first step, which runs
        // immediately inside StartCoroutine.
        if (Monsters[0].GetComponentInChildren<BossTolk>() != null)
        {
            
            BossHPs[0].SetActive(false);
            Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.Status.Freeze_ActionFight;
            Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.Status.Freeze;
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
            
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;//角色暫停加強制聚焦
            Player.GetComponent<PlayerCtrl>().Freeze(true);
            // Player below and boss above the origin, rotated 90 and -90 degrees so they face each
            // other, with the camera held on the origin.
            Player.transform.position = new Vector3(0, -2.85f, 0);
            Player.transform.rotation = Quaternion.Euler(0, 0, 90);
            Monsters[0].transform.position = new Vector3(0, 2.69f, 0);
            Monsters[0].transform.rotation = Quaternion.Euler(0, 0, -90);
            Camera.main.GetComponent<CamCtrl>().Stop(Vector3.zero, 8);


            // The two waits give 3.5 seconds before the first line; the whole sequence is 3.5 +
            // 1.5 + 1.5 + 1.5 + 1 = 9 seconds.
            yield return new WaitForSeconds(2f);
            yield return new WaitForSeconds(1.5f);

            //螳螂
            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Mantisman_Ment1"), 1.5f);
            yield return new WaitForSeconds(1.5f);

            //角色
            Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Mantisman_Player_Ment1"), 1.5f);
            yield return new WaitForSeconds(1.5f);

            Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f, false);
            yield return new WaitForSeconds(1.5f);
            StartFont.SetActive(true);
            StartFont.GetComponent<UIColorAction>().Play(true);
            yield return new WaitForSeconds(1f);
            StartFont.SetActive(false);
            //角色恢復
            Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.Status.Run;
            // The boss is released to Still while the player returns to Run at default speed; the
            // other monsters are resumed right after, matching the CancelAllState loop.
            Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.Status.Still;
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
            Player.GetComponent<PlayerCtrl>().Freeze(false);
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
        else
        {
            yield return null;
            AppData.bBossActionBeforeBattle = true;//給了演出開關
        }

    }


    IEnumerator AAB()
    {
        if (Monsters[0].GetComponentInChildren<BossTolk>() != null)
        {
            //螳螂
            Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Mantisman_Ment3"), 3f);
            // The wait matches the 3-second line, so the flag follows the end of the dialogue.
            yield return new WaitForSeconds(3f);
        }
        else
        {
            yield return null;
        }
        AppData.bBossActionAfterBattle = true;//給了演出開關
    }
}
