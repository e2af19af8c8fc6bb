/*
 * Stages a boss fight's opening and closing. ActionBeforeBattle freezes the player, stops the boss
 * and cancels the active monsters' states. Its ABB coroutine then places the actors, runs camera
 * moves and timed BossTolk lines, restores play and sets AppData.bBossActionBeforeBattle. AAB
 * speaks a closing line and sets AppData.bBossActionAfterBattle after 3 seconds. When the boss has
 * no BossTolk, only the flags are set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Stage7Cinematic : BossCinematic
{
	public override void SetStopAction()
	{
		// Sets the flag only on stage numbers divisible by 10: for 20, 20 % 10 = 0 sets it, while
		// 17 leaves it as it was. Nothing here clears it.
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
			// Null and inactive entries are skipped, so only live monsters are cancelled; ABB
			// later resumes whichever are active at that point.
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

			Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;
			Player.GetComponent<PlayerCtrl>().Freeze(true);
			Player.transform.position = new Vector3(0, -2.85f, 0);
			Player.transform.rotation = Quaternion.Euler(0, 0, 90);

			Monsters[0].transform.position = new Vector3(0, 2.5f, 0);
			Monsters[0].transform.rotation = Quaternion.Euler(0, 0, -90);

				Camera.main.GetComponent<CamCtrl>().Stop(Vector3.zero, 7.3f);

				// The boss line lasts 2 seconds but the player's starts after 0.8, so the two
				// overlap. The whole lead-in runs 2 + 0.8 + 1.5 + 1.5 + 1.5 + 1 = 8.3 seconds.
				yield return new WaitForSeconds(2f);
				Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Gargoyle_Ment1"), 2f);
				yield return new WaitForSeconds(0.8f);
				Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Gargoyle_Player_Ment1"), 1.5f);
				yield return new WaitForSeconds(1.5f);
				Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Gargoyle_Ment2"), 1.5f);
				yield return new WaitForSeconds(1.5f);

				Camera.main.GetComponent<CamCtrl>().MoveTo(Player.transform.position, 1.5f, false);
				yield return new WaitForSeconds(1.5f);

			StartFont.SetActive(true);
			StartFont.GetComponent<UIColorAction>().Play(true);
			yield return new WaitForSeconds(1f);
			StartFont.SetActive(false);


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
			// Raised last, after the player, monsters and HP bar are restored, so anything reading
			// it sees play already resumed.
			AppData.bBossActionBeforeBattle = true;
		}
		else
		{
			yield return null;
			AppData.bBossActionBeforeBattle = true;
		}
	}

	IEnumerator AAB()
	{
		if (Monsters[0].GetComponentInChildren<BossTolk>() != null)
		{
			Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Gargoyle_Ment3"), 3f);
        }

		yield return new WaitForSeconds(3f);
		AppData.bBossActionAfterBattle = true;
	}

}
