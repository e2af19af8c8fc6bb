/*
 * Shows a seven-cell special-date check-in board and mails the reward for the current day.
 * RefleshCheck marks the first SpecialDayCount days as checked in AppData.liSpecialDayChecks and
 * draws the marks. While bOnce is set, RefleshCheck or CheckDayPresent sends one reward from
 * liIDCounts to the local post box, then saves. nState moves from 0 (Awake) to 1 (Show) to 2
 * (closed by the button).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class SpecialDateCheckPopup : Popup {

	public static SpecialDateCheckPopup instance;
	public GameObject[] cells;
	public Sprite[] sprState;	
	public int nState = 0;
	public bool bCheck = false;

	/// <summary>
	/// One {item id, count} pair per day, in day order, sent as "id+count/". Example: a count of 3
	/// sends "9020+1/".
	/// </summary>
	List<ObscuredString[]> liIDCounts = new List<ObscuredString[]>() {
		new ObscuredString[]{ (ObscuredString)"9001", (ObscuredString)"3000" },
		new ObscuredString[]{ (ObscuredString)"9002", (ObscuredString)"3" },
		new ObscuredString[]{ (ObscuredString)"9020", (ObscuredString)"1" },
		new ObscuredString[]{ (ObscuredString)"9001", (ObscuredString)"3000" },
		new ObscuredString[]{ (ObscuredString)"9019", (ObscuredString)"30" },
		new ObscuredString[]{ (ObscuredString)"9020", (ObscuredString)"1" },
		new ObscuredString[]{ (ObscuredString)"2009", (ObscuredString)"1" }
	};
	public bool bOnce = false;

	void Awake() {
		instance = this;
		nState = 0;
		Init();
	}	

	public override void Show() {
		base.Show();

		nState = 1;
		RefleshCheck();
	}

	public void RefleshCheck() {
		int nCount_ = ObscuredPrefs.GetInt("SpecialDayCount");

		// Rebuilt on every call from the stored count, so stale marks are overwritten. The list
		// must have at least as many entries as there are cells.
		for (int i = 0; i < AppData.liSpecialDayChecks.Count; i++) {
			if (i < nCount_) {
				AppData.liSpecialDayChecks[i] = 1;
			} else {
				AppData.liSpecialDayChecks[i] = 0;
			}
		}

		//보상 표시
		for (int i = 0; i < cells.Length; i++) {
			GameObject obj = cells[i].transform.Find("check").gameObject;

			// Any other value leaves the check object as it was.
			switch (AppData.liSpecialDayChecks[i]) {
				case 0:
					obj.SetActive(false);
					break;
				case 1:
					obj.SetActive(true);
					obj.GetComponent<Image>().overrideSprite = sprState[0];
					break;
				case 2:
					obj.SetActive(true);
					obj.GetComponent<Image>().overrideSprite = sprState[1];
					break;
			}
		}

		if (bOnce) {
			// Past the last day no reward is sent and bOnce stays set.
			if (nCount_ > cells.Length) {
				return;
			}

			bOnce = false;

			// ProcPopups has already counted today, so day n (a count of n) gets entry n - 1.
			ObscuredString[] sIDCount = liIDCounts[nCount_ - 1];

			AppData.strSpecialDailyDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_SpecialDailyPresent_Title"), string.Format("{0}+{1}/", sIDCount[0], sIDCount[1]));

			// The post box is written before AppData, so the mailed reward is stored along with
			// the new claim date.
			GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
			AppData.Save();
		}
	}

	public void CheckDayPresent() {
		if (bOnce) {
			// Rewards the last checked day, the same entry RefleshCheck picks for the same count.
			int nDate = AppData.liSpecialDayChecks.LastIndexOf((ObscuredInt)1);

			// If no day is checked, bOnce stays set and no reward is sent.
			if (nDate > -1) {
				bOnce = false;

				ObscuredString[] sIDCount = liIDCounts[nDate];

				AppData.strSpecialDailyDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_SpecialDailyPresent_Title"), string.Format("{0}+{1}/", sIDCount[0], sIDCount[1]));

				GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
				AppData.Save();
			}
		}
	}

	public void OnBtnClose() {
		Close();

		nState = 2;
	}
}
