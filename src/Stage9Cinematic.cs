/*
 * Stages a boss fight's opening and closing. When the boss has a BossTolk, ActionBeforeBattle
 * halts the player, the boss and the active monsters. ABB then places the player and the boss,
 * plays the player's line and then the boss's, moves the camera, shows StartFont and restores
 * play, and AAB plays one closing line. Each coroutine raises its AppData flag after its branch,
 * once for either path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Stage9Cinematic : BossCinematic
{
	public override void SetStopAction()
	{
		// Only stage numbers that are multiples of 10 set the stop flag: 30 does, while 31 leaves
		// it unchanged.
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
			Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;
			Player.GetComponent<PlayerCtrl>().Freeze(true);
			Player.transform.position = new Vector3(0, -2.85f, 0);
			Player.transform.rotation = Quaternion.Euler(0, 0, 90);

			Monsters[0].transform.position = new Vector3(0, 2.69f, 0);
			Monsters[0].transform.rotation = Quaternion.Euler(0, 0, -90);

				Camera.main.GetComponent<CamCtrl>().Stop(Vector3.zero, 6.5f);

				// Here the player speaks first and the lines do not overlap, since each 1.5 second
				// line gets a 1.5 second wait. That gives 2 + 1.5 + 1.5 + 1.5 + 1 = 7.5 seconds to
				// the flag.
				yield return new WaitForSeconds(2f);
                Player.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Balrog_Player_Ment1"), 1.5f);
                yield return new WaitForSeconds(1.5f);
				Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Balrog_Ment1"), 1.5f);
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
		}
		else
		{
			// Without a BossTolk nothing was halted, so this yields one frame and the flag below
			// is set.
			yield return null;
		}
		AppData.bBossActionBeforeBattle = true;
	}

	IEnumerator AAB()
	{
		if (Monsters[0].GetComponentInChildren<BossTolk>() != null)
		{
			// Half-second pause before the closing line; the total delay is 2 seconds with
			// dialogue and one frame without.
			yield return new WaitForSeconds(0.5f);
			Monsters[0].GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Balrog_Ment2"), 1.5f);
			yield return new WaitForSeconds(1.5f);
		}
		else
		{
			yield return null;
		}
		AppData.bBossActionAfterBattle = true;
	}
}
