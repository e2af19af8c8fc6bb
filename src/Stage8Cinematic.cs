/*
 * Stages a boss fight's opening and closing, choosing between a full dialogue lead-in and a short
 * one by AppData.bBossAction. ActionBeforeBattle halts the player, the boss and the active
 * monsters. ABB then positions the player, runs camera moves, shows StartFont, lowers the first
 * DontAreas object by 6 units, restores play and sets AppData.bBossActionBeforeBattle. AAB waits a
 * second and plays a line on each of three BossTolk components when bBossAction is set, then sets
 * AppData.bBossActionAfterBattle. A boss without a BossTolk only gets the flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Stage8Cinematic : BossCinematic
{
	public override void SetStopAction()
	{
		if ((AppData.nCurrentStageNum % 10) == 0)
		{
			AppData.bBossStopAction = true;
		}
	}

	public override void ActionBeforeBattle()
	{
		if (Monsters[0].GetComponentInChildren<BossTolk>() != null)
		{
			BossHPs[0].SetActive(false);
			Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.EState.Invincibility;
			Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;
			Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.EState.Stop;
			main.Monsters.ForEach((m) =>
			{
				if (m != null)
				{
					if (m.activeSelf)
					{
						m.GetComponent<MonsterBase>().CancelAllState();
					}
				}
			});
		}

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
			// Fetched before the branch because both lead-ins move this wall down once the start
			// text is hidden.
			GameObject wall = builder.DontAreas.Get(0);
			// Both branches undo the same setup. With bBossAction false the dialogue is dropped,
			// and the lead-in shortens from 2 + 1.5 + 1.5 + 1.5 + 1 = 7.5 seconds to 2 + 1.5 + 1 =
			// 4.5.
			if (AppData.bBossAction)
			{
                Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;
                Player.GetComponent<PlayerCtrl>().Freeze(true);
                Player.transform.position = new Vector3(0, -2.95f, 0);
                Player.transform.rotation = Quaternion.Euler(0, 0, 90);

				Camera.main.GetComponent<CamCtrl>().Stop(Vector3.zero, 6.5f);

				yield return new WaitForSeconds(2f);
				// Indexes 0 to 2 require the boss to carry at least three BossTolk components; all
				// three lines start together and share the 1.5 second wait.
				BossTolk[] bosstolks = Monsters[0].GetComponentsInChildren<BossTolk>();
				bosstolks[0].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment1"), 1.5f);
				bosstolks[1].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment2"), 1.5f);
				bosstolks[2].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment3"), 1.5f);
				yield return new WaitForSeconds(1.5f);
                Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Player_Ment1"), 1.5f);
                yield return new WaitForSeconds(1.5f);

                Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f, false);
				yield return new WaitForSeconds(1.5f);


                StartFont.SetActive(true);
				StartFont.GetComponent<UIColorAction>().Play(true);
				yield return new WaitForSeconds(1f);
                StartFont.SetActive(false);

				// Shifts the wall by -6 on y relative to its current place; for example, a wall at
				// y 3 ends at y -3.
				wall.transform.position = wall.transform.position + new Vector3(0, -6, 0);


                Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.EState.Run;
                Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
                Player.GetComponent<PlayerCtrl>().Freeze(false);
                Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.EState.Run;
                main.Monsters.ForEach((m) =>
                {
                    if (m != null)
                    {
                        if (m.activeSelf)
                        {
                            m.GetComponent<MonsterBase>().ResumeAllState();
                        }
                    }
                });

                BossHPs[0].SetActive(true);
                BossHPs[0].GetComponent<BossHP>().ReCheck();
                AppData.bBossActionBeforeBattle = true;
            }
			else
			{
				#region "No 보스 컷씬"
				Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;
				Player.GetComponent<PlayerCtrl>().Freeze(true);
				Player.transform.position = new Vector3(0, -2.95f, 0);
				Player.transform.rotation = Quaternion.Euler(0, 0, 90);

				Camera.main.GetComponent<CamCtrl>().Stop(Vector3.zero, 3.5f);
				yield return new WaitForSeconds(2f);

				Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f, false);
				yield return new WaitForSeconds(1.5f);

				StartFont.SetActive(true);
				StartFont.GetComponent<UIColorAction>().Play(true);
				yield return new WaitForSeconds(1f);
				StartFont.SetActive(false);

				wall.transform.position = wall.transform.position + new Vector3(0, -6, 0);

				// This restoration mirrors the full branch line for line, so a change to one must
				// be copied to the other.
				Player.GetComponent<PlayerCtrl>().info.nState = (int)PlayerCtrl.EState.Run;
				Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
				Player.GetComponent<PlayerCtrl>().Freeze(false);
				Monsters[0].GetComponent<MonsterBase>().info.nState = (int)MonsterBase.EState.Run;
				main.Monsters.ForEach((m) =>
				{
					if (m != null)
					{
						if (m.activeSelf)
						{
							m.GetComponent<MonsterBase>().ResumeAllState();
						}
					}
				});

				BossHPs[0].SetActive(true);
				BossHPs[0].GetComponent<BossHP>().ReCheck();
				AppData.bBossActionBeforeBattle = true;
				#endregion
			}
		}
		else
		{
			// Yields one frame before the flag, so it is raised on a later frame than the
			// ActionBeforeBattle call.
			yield return null;
			AppData.bBossActionBeforeBattle = true;
		}
	}

	IEnumerator AAB()
	{
		yield return new WaitForSeconds(1f);
		// Runs after a fixed 1 second wait on every path. The three lines add 1.5 seconds, so the
		// flag comes at 2.5 seconds with dialogue and at 1 second without.
		if (Monsters[0].GetComponentInChildren<BossTolk>() != null && AppData.bBossAction)
		{
			BossTolk[] bosstolks = Monsters[0].GetComponentsInChildren<BossTolk>();
			bosstolks[0].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment4"), 1.5f);
			bosstolks[1].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment4"), 1.5f);
			bosstolks[2].Tolk(LocalizedDiscription.GetDiscript("disc_Cerberus_Ment4"), 1.5f);
			yield return new WaitForSeconds(1.5f);
        }
		AppData.bBossActionAfterBattle = true;
	}

}
