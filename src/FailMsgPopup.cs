/*
 * Shows the stage defeat screen and offers ways to continue or leave. Show stops the stage music,
 * resets the panel and runs FailAnim. FailAnim animates the title and board, decides whether the
 * ad button appears, then pauses the game. Watching (an ad, or a free retry off mobile),
 * RubyRestart and AD_Reward all end in Revive, which unpauses, closes the popup and hands control
 * back to MainSceneCtrl; GoMain instead unpauses and loads the lobby through the loading scene.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FailMsgPopup : Popup
{
	public static FailMsgPopup instance;

	public MainSceneCtrl main; // 카메라 확대되있던 것을 원상복귀
	public GameObject imgFont;    // 애니메이션
	public GameObject FailBoard;  // 애니메이션
	public GameObject Board;      // 애니메이션

	void Awake()
	{
		instance = this;

		Init();
	}

	public override void Show()
	{
		if (AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
		{
			SoundManager.Instance.Stop(main.strBGM);
			SoundManager.Instance.Stop("bgm_boss_01");
		}

		imgFont.SetActive(false);
		FailBoard.SetActive(false);
		Board.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		base.Show();

		StartCoroutine(FailAnim()); // 애니메이션 출력
	}

	IEnumerator FailAnim()
	{
		// This is needed because timeScale may be 0 when the popup is shown, and the timed loops
		// rely on deltaTime advancing.
		Time.timeScale = 1f;

		Vector2 start = new Vector2(0f, 670f); // 생성 위치
		Vector2 end = new Vector2(0f, 90f);
		Vector2 end2 = new Vector2(0f, 100f);

		imgFont.SetActive(true);

		float timer = 0f; // 시간 흐른 값
		float mtimer = 0.5f; // 시간초

		while (timer < mtimer)
		{
			imgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(start, end, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}

		timer = 0f;
		mtimer = 0.35f;

		while (timer < mtimer)
		{
			imgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(end, end2, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}

		timer = 0f;
		mtimer = 0.15f;

		while (timer < mtimer)
		{
			imgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(end2, end, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}

		FailBoard.SetActive(true);

		imgFont.GetComponent<RectTransform>().anchoredPosition = end;

		Color colStart = new Color(0f, 0f, 0f, 0f); // 컬러
		Color colEnd = new Color(0f, 0f, 0f, 1f); // 컬러

		timer = 0f;
		mtimer = 0.15f;

		while (timer < mtimer)
		{
			Board.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
		Board.GetComponent<Image>().color = colEnd;

		GameObject btnMain = FailBoard.transform.Find("btnMain").gameObject;
		GameObject btnAD = FailBoard.transform.Find("btnAD").gameObject;
		btnMain.SetActive(true);
		btnAD.SetActive(true);

		// The ad button stays only when a video is available, the cooldown allows it (30 or more
		// minutes since the last view, or IsVaild true) and nDie is below 2. For example, with
		// nDie 1, a video ready and 45 minutes elapsed, the button stays visible; with nDie 2 it
		// is hidden.
		if (ZYAdAggregate.instance.IsVideoAvaliable("视频")) // 광고 있는지 여부 뷰 인가?
		{
			if (CustomADDateUser.Instance.GetSpan("reward_stage_die").TotalMinutes < 30 && CustomADDateUser.Instance.IsVaild("reward_stage_die") == false)
			{
				btnAD.SetActive(false);
			}
			if (GameObject.Find("MainScene").GetComponent<MainSceneCtrl>().nDie == 2)
			{
				btnAD.SetActive(false);
			}
			else if (GameObject.Find("MainScene").GetComponent<MainSceneCtrl>().nDie > 2)
			{
				btnAD.SetActive(false);
			}
		}
		else
		{
			btnAD.SetActive(false);
		}

		// Freezes gameplay while the popup waits for a choice; GoMain and Revive reset both
		// values.
		AppData.bPause = true;
		Time.timeScale = 0f;
	}

	public void OnBtnClose()
	{
		Close();
	}

	public void GoMain()
	{
		// Restores the monster death sound to volume 0.65 before leaving the stage.
		SoundManager.Instance.SetOriginalVolume("sfx_mon_die_01", 0.65f);
		SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshSFXVolum();

		AppData.bPause = false;
		Time.timeScale = 1;
		OnBtnClose();
		AppData.strNextScene = "roby";
		SceneManager.LoadSceneAsync("loading");
	}

	public void Watching()
	{
		// On mobile the ad is shown only if the same 30-minute cooldown has passed, with AD_Reward
		// as the reward callback; elsewhere no ad plays and the player revives directly while nDie
		// is under 2.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (CustomADDateUser.Instance.GetSpan("reward_stage_die").TotalMinutes >= 30 || CustomADDateUser.Instance.IsVaild("reward_stage_die"))
			{
				if (ZYAdAggregate.instance.IsVideoAvaliable("视频"))
				{
					ZYAdAggregate.instance.ShowVideo(AD_Reward, strName: "视频");
				}
				else
				{
					MainSceneMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"));
				}
			}
		}
		else
		{
			if (GameObject.Find("MainScene").GetComponent<MainSceneCtrl>().nDie < 2)
			{
				Revive();
			}
		}
	}

	public void RubyRestart()
	{
		// Costs 2 rubies; with a balance below 2, a warning is shown and nothing is deducted.
		if (AppData.nRuby - 2 >= 0)
		{
			AppData.nRuby -= 2;
			Revive();
		}
		else
		{
			MainSceneMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"));
		}
	}

	public void Revive()
	{
    	// Resets the camera zoom before play resumes.
    	Camera.main.orthographicSize = 5f;

		AppData.bPause = false;
		Time.timeScale = 1;

		OnBtnClose(); // 팝업 창 끄기
		main.Revive(); // 다시 게임 재개
	}

	public void AD_Reward()
	{
		ArchiveDatas.dicArchiveParams["viewadcount"]++; // 광고 횟수
		CustomFlagUser.Instance.Counting("ad_stage_connect");
		CustomFlagUser.Instance.Counting_Buy("ad_stage_connect");
		// Recording the view here starts the cooldown that FailAnim and Watching check.
		CustomADDateUser.Instance.View("reward_stage_die");
		AppData.ePrevMainMode = AppData.MAIN_MODE.Main_StageMode; // 이전 모드 저장하는 곳
		Revive();
	}
}
