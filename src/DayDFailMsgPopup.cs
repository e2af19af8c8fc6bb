/*
 * Plays the defeat animation for a day dungeon run, then freezes the game until the player goes
 * back to the lobby. Show hides the title image and board and clears the board tint, then starts
 * FailAnim. FailAnim slides the title in, shows the board and its main button, and finally pauses
 * the game. GoMain undoes that pause, saves, and loads the loading scene with the lobby as the
 * next scene.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DayDFailMsgPopup : Popup
{
	public static DayDFailMsgPopup instance;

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
		imgFont.SetActive(false);
		FailBoard.SetActive(false);
		Board.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		base.Show();

		StartCoroutine(FailAnim()); // 애니메이션 출력
	}

	IEnumerator FailAnim()
	{
		// Scaled deltaTime is zero while timeScale is 0, so without this reset the timers below
		// would never advance and the animation would hang.
		Time.timeScale = 1f;

		Vector2 start = new Vector2(0f, 670f); // 생성 위치
		Vector2 end = new Vector2(0f, 90f);
		Vector2 end2 = new Vector2(0f, 100f);

		imgFont.SetActive(true);

		float timer = 0f; // 시간 흐른 값
		float mtimer = 0.5f; // 시간초

		// The title drops from y 670 to 90 in 0.5 s, overshoots to 100 in 0.35 s, then settles
		// back to 90 in 0.15 s.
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

		// Each loop stops just short of t = 1, so the final position and colour are set
		// explicitly.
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

		FailBoard.transform.Find("btnMain").gameObject.SetActive(true);

		AppData.bPause = true;
		Time.timeScale = 0f;
	}

	public void GoMain()
	{
		SoundManager.Instance.Stop("bgm_stage_01");
		AppData.Save();
		AppData.bPause = false;
		Time.timeScale = 1f;

		Close();

		if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
		{
			AppData.ePrevMainMode = AppData.MAIN_MODE.Main_DayDungeon_gold;
		}
		else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
		{
			AppData.ePrevMainMode = AppData.MAIN_MODE.Main_DayDungeon_loon;
		}

		AppData.strNextScene = "roby";
		SceneManager.LoadSceneAsync("loading");
	}
}
