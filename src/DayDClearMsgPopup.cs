/*
 * Plays the clear result sequence for a day dungeon. Two title images slide in and fade up, then
 * the result board, item icons and counts appear in short steps, and finally the game is paused
 * until GoMain returns to the lobby through the loading scene. Show hides and resets every piece
 * before starting ClearAnim, so each showing replays from the start.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DayDClearMsgPopup : Popup
{
	private void Awake()
	{
		DayDClearMsgPopup.instance = this;
		this.Init();
	}

	public override void Show()
	{
		this.ImgFont_f.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		this.ImgFont_l.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		this.ImgFont_f.SetActive(false);
		this.ImgFont_l.SetActive(false);
		this.ResultBoard.SetActive(false);
		this.Sparks.SetActive(false);
		for (int i = 0; i < this.Icons.Length; i++)
		{
			this.Icons[i].SetActive(false);
		}
		base.Show();
		base.StartCoroutine(this.ClearAnim());
	}

	private IEnumerator ClearAnim()
	{
		// Time.timeScale is forced to 1 because the lerp loop advances on Time.deltaTime and
		// WaitForSeconds uses scaled time; at 0, neither would progress.
		Time.timeScale = 1f;
		float timer = 0f;
		float mtimer = 0.5f;
		Vector2 f_start_pos = new Vector2(-768f, 208f);
		Vector2 f_end_pos = new Vector2(-148f, 208f);
		Vector2 l_start_pos = new Vector2(777f, 206f);
		Vector2 l_end_pos = new Vector2(149f, 206f);
		Color colStart = new Color(1f, 1f, 1f, 0f);
		Color colEnd = new Color(1f, 1f, 1f, 1f);
		this.ImgFont_f.SetActive(true);
		this.ImgFont_l.SetActive(true);
		while (timer < mtimer)
		{
			// At timer 0.25 the ratio is 0.5, placing the first image at x -458 and the second at
			// x 463, both at half alpha. After the loop the values are snapped to the end, since
			// the last frame may stop short of 1.
			this.ImgFont_f.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(f_start_pos, f_end_pos, timer / mtimer);
			this.ImgFont_l.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(l_start_pos, l_end_pos, timer / mtimer);
			this.ImgFont_f.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
			this.ImgFont_l.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
		this.ImgFont_f.GetComponent<RectTransform>().anchoredPosition = f_end_pos;
		this.ImgFont_l.GetComponent<RectTransform>().anchoredPosition = l_end_pos;
		this.ImgFont_f.GetComponent<Image>().color = colEnd;
		this.ImgFont_l.GetComponent<Image>().color = colEnd;
		this.Sparks.SetActive(true);
		this.ResultBoard.SetActive(true);
		GameObject txtTotalItem = this.ResultBoard.transform.Find("txtTotalItem").gameObject;
		GameObject btnMain = this.ResultBoard.transform.Find("btnMain").gameObject;
		txtTotalItem.SetActive(false);
		btnMain.SetActive(false);
		yield return new WaitForSeconds(0.15f);
		txtTotalItem.SetActive(true);
		yield return new WaitForSeconds(0.15f);
		// Slots with code -1 are hidden; Icons and Counts need at least four entries here.
		for (int i = 0; i < 4; i++)
		{
			if (this.nResultCodes[i] != -1)
			{
				this.Icons[i].SetActive(true);
				this.Counts[i].SetActive(true);
				this.Icons[i].GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(this.nResultCodes[i].ToString());
				this.Counts[i].GetComponent<Text>().text = string.Format("{0}", this.nResultCounts[i]);
				base.StartCoroutine(this.ScaleAnim(this.Icons[i]));
			}
			else
			{
				this.Icons[i].SetActive(false);
				this.Counts[i].SetActive(false);
			}
		}
		yield return new WaitForSeconds(0.15f);
		btnMain.SetActive(true);
		AppData.bPause = true;
		// The sequence ends with the game frozen; GoMain undoes bPause and the time scale.
		Time.timeScale = 0f;
		yield break;
	}

	public override void Close()
	{
		base.Close();
	}

	private IEnumerator ScaleAnim(GameObject _ui)
	{
		float timer = 0f;
		float mtimer = 0.15f;
		// Icons shrink from ten times size to normal while fading in; halfway through they are at
		// scale 5.5 and half alpha.
		Vector3 start = new Vector3(10f, 10f, 1f);
		Vector3 end = new Vector3(1f, 1f, 1f);
		Color colStart = new Color(1f, 1f, 1f, 0f);
		Color colEnd = new Color(1f, 1f, 1f, 1f);
		while (timer < mtimer)
		{
			_ui.GetComponent<RectTransform>().localScale = Vector3.Lerp(start, end, timer / mtimer);
			_ui.GetComponent<Image>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
		_ui.GetComponent<RectTransform>().localScale = end;
		_ui.GetComponent<Image>().color = colEnd;
		yield break;
	}

	public void GoMain()
	{
		SoundManager.Instance.Stop("bgm_stage_01");
		AppData.Save();
		AppData.bPause = false;
		// Time.timeScale is global and persists across scenes, so it is restored here before
		// leaving, or the loading scene would start frozen.
		Time.timeScale = 1f;
		this.Close();
		// Only the two day dungeon modes are recorded as the previous mode; any other mode leaves
		// ePrevMainMode unchanged.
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

	public static DayDClearMsgPopup instance;

	public GameObject ImgFont_f;

	public GameObject ImgFont_l;

	public GameObject Sparks;

	public GameObject ResultBoard;

	public GameObject[] Icons;

	public GameObject[] Counts;

	/// <summary>
	/// Item codes per result slot, with -1 for an empty slot; nResultCounts holds the matching
	/// counts.
	/// </summary>
	public int[] nResultCodes = new int[]
	{
		-1,
		-1,
		-1,
		-1
	};

	public int[] nResultCounts = new int[4];
}
