/*
 * Shows the stage-clear result popup and then sends the player on to the lobby, a replay or the
 * next stage. Show resets every widget and starts ClearAnim, which reveals the title, play time,
 * record badge, result slots and stars in a fixed order, then pauses the game. The button handlers
 * and the auto-next countdown each record a choice in nWhat and run one of MainProc, ReProc or
 * NextProc, which load the loading scene. SetMainReNext can replay that stored choice through the
 * static instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class ClearMsgPopup : Popup
{
	public static ClearMsgPopup instance = null;

	private void Awake()
	{
		// The popup publishes itself as a static instance so other code and SetMainReNext can
		// reach it.
		instance = this;
		Init();
	}

	public GameObject ImgFont_f;
	public GameObject ImgFont_l;
	public GameObject Sparks;
	public GameObject ResultBoard;
	public GameObject AutoNextPanel;
	public GameObject[] Icons;
	public GameObject[] Counts;
	public GameObject[] StarFrames;

	// Result slots: the coins of the run first (ad x2 doubles slot 0), then status points.
	public enum RESULT_ID { COIN, STATE_POINT }
	[HideInInspector]
	public int[] nResultCodes = new int[] { -1, -1, -1, -1 };
	[HideInInspector]
	public int[] nResultCounts = new int[4];
	public int nCurrStars = 0;
	[HideInInspector]
	public bool bNewRec = false;
	public MainSceneCtrl main;
	[HideInInspector]
	public int nWhat = -1;
	/// <summary>
	/// Holds the running auto-next countdown, so every exit path can stop it before leaving the
	/// scene.
	/// </summary>
	private Coroutine procAutoNext = null;
	public override void Show()
	{
		if(AppData.eMainMode == AppData.MAIN_MODE.Main_StageMode)
		{
			SoundManager.Instance.Stop(main.strBGM);
			SoundManager.Instance.Stop("bgm_boss_01");
		}
		AutoNextPanel.SetActive(false);
		ImgFont_f.GetComponent<Image>().color = new Color(1, 1, 1, 0);
		ImgFont_l.GetComponent<Image>().color = new Color(1, 1, 1, 0);
		ImgFont_f.SetActive(false);
		ImgFont_l.SetActive(false);
		ResultBoard.SetActive(false);
		Sparks.SetActive(false);
		for (int i = 0; i < Icons.Length; i++)
			Icons[i].SetActive(false);
		for (int i = 0; i < StarFrames.Length; i++)
			StarFrames[i].transform.GetChild(0).gameObject.SetActive(false);
		// Counts must hold at least four entries, because this loop and ClearAnim index slots 0 to
		// 3 directly.
		for (int i = 0; i < 4; i++)
		{
			Counts[i].GetComponent<Text>().text = "";
		}

		base.Show();
		StartCoroutine(ClearAnim());

		// Counts clears between rating prompts. On stage 5 the prompt always shows. On a later
		// stage it shows only when the count turns even, for example on the second clear after a
		// reset, and then the counter goes back to 0.
		int nCount = ObscuredPrefs.GetInt("RateCalculateCount");
		nCount += 1;
		ObscuredPrefs.SetInt("RateCalculateCount", nCount);
		if (AppData.nCurrentStageNum == 5 || (AppData.nCurrentStageNum > 5 && nCount % 2 == 0))
		{
			RobySceneCtrl.IsShowRate = true;
			ObscuredPrefs.SetInt("RateCalculateCount", 0);
		}
	}
		IEnumerator ClearAnim()
	{
		// Time is unpaused first, because the lerps and WaitForSeconds below run on scaled time
		// and would stall at a time scale of 0.
		Time.timeScale = 1.0f;
		float timer = 0f;
		float mtimer = 0.5f;
		Vector2 f_start_pos = new Vector2(-768, 93);
		Vector2 f_end_pos = new Vector2(-148, 93);
		Vector2 l_start_pos = new Vector2(777, 91);
		Vector2 l_end_pos = new Vector2(149, 91);
		Color colStart = new Color(1, 1, 1, 0);
		Color colEnd = new Color(1, 1, 1, 1);
		ImgFont_f.SetActive(true);
		ImgFont_l.SetActive(true);
		// The loop exits before timer/mtimer reaches 1, so the assignments after it snap both
		// title images to their exact end pose.
		while (timer < mtimer)
		{
			ImgFont_f.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(f_start_pos, f_end_pos, timer / mtimer);
			ImgFont_l.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(l_start_pos, l_end_pos, timer / mtimer);
			ImgFont_f.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
			ImgFont_l.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
		ImgFont_f.GetComponent<RectTransform>().anchoredPosition = f_end_pos;
		ImgFont_l.GetComponent<RectTransform>().anchoredPosition = l_end_pos;
		ImgFont_f.GetComponent<Image>().color = colEnd;
		ImgFont_l.GetComponent<Image>().color = colEnd;
		Sparks.SetActive(true);

		ResultBoard.SetActive(true);
		GameObject txtPlayTime = ResultBoard.transform.Find("txtPlayTime").gameObject;
		GameObject clock = ResultBoard.transform.Find("clock").gameObject;
		GameObject txtTotalItem = ResultBoard.transform.Find("txtTotalItem").gameObject;
		GameObject imgREC = ResultBoard.transform.Find("imgREC").gameObject;
		Transform bottomBtns = ResultBoard.transform.Find("BottomBtns");
		bottomBtns.gameObject.SetActive(false);
		txtPlayTime.SetActive(false);
		clock.SetActive(false);
		txtTotalItem.SetActive(false);
		imgREC.SetActive(false);

		// These waits stagger the reveal: play time and record badge, then clock, then item total,
		// then result slots, then stars.
		yield return new WaitForSeconds(0.15f);
		StartCoroutine(TimeAnim(txtPlayTime));
		if (bNewRec)
		{
			SoundManager.Instance.Play("sfx_stage_newrecord_01");
			StartCoroutine(RecAnim(imgREC));
		}

		yield return new WaitForSeconds(0.075f);
		clock.SetActive(true);

		yield return new WaitForSeconds(0.15f);
		txtTotalItem.SetActive(true);

		yield return new WaitForSeconds(0.15f);
		for (int i = 0; i < 4; i++)
		{
			if (nResultCodes[i] != -1)
			{
				Icons[i].SetActive(true);
				Counts[i].SetActive(true);
				// Codes below ItemData.nCoinID keep the sprite already set on the icon; only codes
				// at or above it swap in a sprite looked up by code.
				if(nResultCodes[i] >= ItemData.nCoinID) 
					Icons[i].GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(nResultCodes[i].ToString());

				Counts[i].GetComponent<Text>().text = string.Format("{0}", nResultCounts[i]);
				StartCoroutine(ScaleAnim(Icons[i]));
			}
			else
			{
				Icons[i].SetActive(false);
				Counts[i].SetActive(false);
			}
		}
		yield return new WaitForSeconds(0.15f);

		// This waits for every star to stamp before the buttons appear.
		yield return StartCoroutine(StarAnim());
		yield return new WaitForSeconds(0.5f);

		bottomBtns.gameObject.SetActive(true);
		// Replay and next are hidden from stage 100 upward, which leaves only the lobby and ad
		// buttons.
		bottomBtns.Find("btnReStart").gameObject.SetActive(AppData.nCurrentStageNum < 100);
		bottomBtns.Find("btnNext").gameObject.SetActive(AppData.nCurrentStageNum < 100);
		bottomBtns.Find("btnAD").GetComponent<Button>().interactable = ZYAdAggregate.instance.IsVideoAvaliable("视频");
		AppData.bPause = true;
		// Freezing time here means anything that must still move afterwards has to use unscaled
		// time, as ProcAutoNext and the DOTween sequences do.
		Time.timeScale = 0f;

		if((bool)AppData.bAutoMode && null == procAutoNext)
			procAutoNext = StartCoroutine(ProcAutoNext());
	}

	IEnumerator StarAnim()
	{
		// nCurrStars must not exceed StarFrames.Length. Stars stamp 0.25 s apart, and each impact
		// sound lands 0.5 s after its star appears.
		for (int i = 0; i < nCurrStars; i++)
		{
			GameObject go = StarFrames[i].transform.GetChild(0).gameObject;
			go.SetActive(true);
			go.GetComponent<UIColorAction>().Play(true);
			go.GetComponent<UIScaleAction>().Play(true);
			StartCoroutine(StampSound());
			yield return new WaitForSeconds(0.25f);
		}
	}

	IEnumerator StampSound()
	{
		yield return new WaitForSeconds(0.5f);
		SoundManager.Instance.Play("stage_clear_star_impact_01");
	}

	IEnumerator ProcAutoNext()
	{
		// The realtime wait is needed because the time scale is already 0, so a scaled
		// WaitForSeconds would never finish.
		yield return new WaitForSecondsRealtime(2f);
		AutoNextPanel.SetActive(true);
		float timer = 0f;
		float mtimer = 5f;
		Text txt = AutoNextPanel.transform.GetChild(0).GetComponent<Text>();
		string strNextDist = LocalizedDiscription.GetDiscript("disc_AutoNext");
		// The localized format gets the remaining seconds as a float, counting down from 5 on
		// unscaled frame time until Next runs.
		txt.text = string.Format(strNextDist, (mtimer - timer));
		while(timer < mtimer)
		{
			yield return null;
			timer += Time.unscaledDeltaTime;
			txt.text = string.Format(strNextDist, (mtimer - timer));
		}
		Next();
	}

	IEnumerator ScaleAnim(GameObject _ui)
	{
		float timer = 0f;
		float mtimer = 0.15f;
		Vector3 start = new Vector3(10f, 10f, 1f);
		Vector3 end = new Vector3(1f, 1f, 1f);
		Color colStart = new Color(1, 1, 1, 0);
		Color colEnd = new Color(1, 1, 1, 1);
		while (timer < mtimer)
		{
			_ui.GetComponent<RectTransform>().localScale = Vector3.Lerp(start, end, timer / mtimer);
			_ui.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
		_ui.GetComponent<RectTransform>().localScale = end;
		_ui.GetComponent<Image>().color = colEnd;
	}

	IEnumerator TimeAnim(GameObject _time)
	{
		// This reads the play time from the MainScene object found by name, not from the
		// serialized main field, which this local hides.
		MainSceneCtrl main = GameObject.Find("MainScene").GetComponent<MainSceneCtrl>();
		float timer = 0f;
		float mtimer = 0.15f;
		float start = 0f;
		float end = main.fStagePlayTime;
		float disp = 0f;
		float disp2 = 0f;

		_time.SetActive(true);
		while (timer < mtimer)
		{
			float currframe = Mathf.Lerp(start, end, timer / mtimer);
			// Play time in seconds becomes minutes and seconds. For example, 125.7 gives 125.7/60
			// = 2.09 and 125.7 % 60 = 5.7, which display as "02:05".
			disp = currframe / 60f;
			disp2 = currframe % 60f;
			_time.GetComponent<Text>().text = string.Format("{0:00}:{1:00}", (int)disp, (int)disp2);
			yield return null;
			timer += Time.deltaTime;
		}
		yield return null;
		disp = end / 60f;
		disp2 = end % 60f;
		_time.GetComponent<Text>().text = string.Format("{0:00}:{1:00}", (int)disp, (int)disp2);
	}

	IEnumerator RecAnim(GameObject _REC)
	{
		_REC.SetActive(true);
		Vector2 start = new Vector2(1500, 243);
		Vector2 end = new Vector2(297, 243);
		float timer = 0f;
		float mtimer = 0.075f;
		while (timer < mtimer)
		{
			// The record badge slides in from the right to x 297 over 0.075 s.
			_REC.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(start, end, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
		_REC.GetComponent<RectTransform>().anchoredPosition = end;
	}

	public void OnBtnClose()
	{
		Close();
	}


	private void MainProc()
	{
		// Going to the lobby also resets this sound's volume and refreshes the SFX volumes.
		SoundManager.Instance.SetOriginalVolume("sfx_mon_die_01", 0.65f);
		SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshSFXVolum();
		bNewRec = false;
		// Unpausing and restoring the time scale must happen before the loading scene starts, or
		// the next scene would begin frozen.
		AppData.bPause = false;
		Time.timeScale = 1f;
		OnBtnClose();
		AppData.strNextScene = "roby";
		SceneManager.LoadSceneAsync("loading");
	}

	private void ReProc()
	{
		bNewRec = false;
		// Below stage 100 the stored stage number goes down by one, clamped at 1, so stage 8
		// becomes 7 and stage 1 stays 1. From 100 upward it is kept.
		if (AppData.nCurrentStageNum < 100)
        {
			AppData.nCurrentStageNum = Mathf.Max(1, AppData.nCurrentStageNum - 1);
		}
        else
        {
			AppData.nCurrentStageNum = Mathf.Max(1, AppData.nCurrentStageNum);
		}
		AppData.bPause = false;
		Time.timeScale = 1f;
		OnBtnClose();
		AppData.strNextScene = "main";
		SceneManager.LoadSceneAsync("loading");
	}

	/// <summary>
	/// Unlike ReProc, the stage number is left as it stands before the main scene is reloaded.
	/// </summary>
	private void NextProc()
	{		
		bNewRec = false;
		AppData.bPause = false;
		Time.timeScale = 1f;
		OnBtnClose();
		AppData.strNextScene = "main";
		SceneManager.LoadSceneAsync("loading");
		}


	public void OnDoubleResultCoin()
    {
		if (ZYAdAggregate.instance.IsVideoAvaliable("视频"))
        {
			// This runs only after a successful video. It credits the slot-0 coins a second time,
			// so the total is doubled, and it animates the displayed count from N to 2N.
			System.Action successAD = delegate ()
			{
				AppData.nCoin = AppData.nCoin + nResultCounts[0];
				Text coinCountText = Counts[0].GetComponent<Text>();
				int tempCount = nResultCounts[0];
				// SetUpdate(true) lets these tweens run while the time scale is 0, after a 1 s
				// delay.
				DOTween.Sequence()
				.AppendInterval(1f)
				.Append(DOTween.To(() => tempCount, x => { tempCount = x; coinCountText.text = tempCount.ToString(); }, nResultCounts[0] * 2, 1f))
				.SetUpdate(true).Play();
				
				Transform parent = Counts[0].transform.parent;
				
				Transform iconImg = parent.Find("icon");
				iconImg.localScale = Vector3.one;
				DOTween.Sequence()
				.AppendInterval(1f)
				.Append(iconImg.DOScale(1.5f, 0.8f))
				.Append(iconImg.DOScale(1f, 0.2f))
				.SetUpdate(true).Play();

				Transform countText = parent.Find("count");
				countText.localScale = Vector3.one;
				DOTween.Sequence()
				.AppendInterval(1f)
				.Append(countText.DOScale(2f, 0.8f))
				.Append(countText.DOScale(1f, 0.2f))
				.SetUpdate(true).Play();

				// The ad button is disabled after one use, so the coins can be doubled only once.
				ResultBoard.transform.Find("BottomBtns").Find("btnAD").GetComponent<Button>().interactable = false;
			};
			ZYAdAggregate.instance.ShowVideo(successAD, null, "视频");
        }
        else
        {
			SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"), null, null, true);
		}

		// Using the ad button switches auto mode off and cancels the countdown, so the scene
		// cannot change while the video plays.
		if((bool)AppData.bAutoMode)
		{
			main.OnOffAutoMode();
			if(null != procAutoNext)
			{
				StopCoroutine(procAutoNext);
				AutoNextPanel.SetActive(false);
			}
		}
	}

	public void GoMain()
    {
		if(null != procAutoNext)
			StopCoroutine(procAutoNext);

		// nWhat values: 0 is the lobby, 1 is replay and 2 is next stage. SetMainReNext dispatches
		// on the same codes.
		nWhat = 0;

		MainProc();
	}

	public void ReStart()
	{
		if(null != procAutoNext)
			StopCoroutine(procAutoNext);

		nWhat = 1;
		
		ReProc();
	}

	public void Next()
	{
		if(null != procAutoNext)
			StopCoroutine(procAutoNext);
		
		nWhat = 2;

		NextProc();
	}

	/// <summary>
	/// 메인화면이 준비되었을때 메인에서 호출하여 적절한 함수실행
	/// </summary>
	public void SetMainReNext()
    {
		AppData.ePrevMainMode = AppData.MAIN_MODE.Main_StageMode;
		// The switch reads the static instance's nWhat, not this object's. Any value other than 0
		// to 2, including the initial -1, falls back to the lobby.
		switch(instance.nWhat)
        {
			case 0:
				MainProc();
				break;
			case 1:
				ReProc();
				break;
			case 2:
				NextProc();
				break;
			default:
				MainProc();
				break;
		}
	}
}
