/*
 * Shows the daily check-in board and grants one day's reward per claim through the local post box,
 * optionally doubled after a rewarded video. Show records the view time and draws the board.
 * CheckDayPresent claims the first unchecked day, persists the result and redraws. nState is 0
 * after Awake, 1 while shown and 2 after either close path.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class DateCheckPopup : Popup
{
	private void Awake()
	{
		DateCheckPopup.instance = this;
		this.nState = 0;
		this.Init();
	}

	public override void Show()
	{
		AppData.DailyView_Once = GameTime.Now;
		base.Show();
		this.RefleshCheck();
		this.nState = 1;
	}

	public void RefleshCheck()
	{
		// Each cell needs children "back", "check", "icon", "Text" and "count", and liDayChecks
		// and DailyInfo.liDailyIDCount must cover every cell.
		for (int i = 0; i < this.cells.Length; i++)
		{
			GameObject gameObject = this.cells[i].transform.Find("back").gameObject;
			GameObject gameObject2 = this.cells[i].transform.Find("check").gameObject;
			GameObject gameObject3 = this.cells[i].transform.Find("icon").gameObject;
			Text component = this.cells[i].transform.Find("Text").gameObject.GetComponent<Text>();
			Text component2 = this.cells[i].transform.Find("count").gameObject.GetComponent<Text>();
			gameObject2.SetActive(AppData.liDayChecks[i] != 0);
			// activeInHierarchy is false while any parent is inactive, so these two only follow
			// the check flag when the popup is active.
			gameObject3.SetActive(!gameObject2.activeInHierarchy);
			gameObject.SetActive(!gameObject2.activeInHierarchy);
			component.text = string.Format("{0}", i + 1);
			string text = "9001";
			string[] array = DailyInfo.liDailyIDCount[i];
			text = array[0];
			int num = int.Parse(text);
			int num2 = int.Parse(array[1]);
			// Ids at or above nCoinID take an icon from the etc dictionary; lower ids use the shop
			// icon named "icon_" plus the item name.
			if (num >= ItemData.nCoinID)
			{
				gameObject3.GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(text);
			}
			else
			{
				string name = (string)AppData.GetItemData(num).strName;
				Sprite sprite = ShopPopup.instance.itemicons.Find((Sprite idx) => idx.name.Equals(string.Format("icon_{0}", name)));
				gameObject3.GetComponent<Image>().overrideSprite = (sprite ?? sprite);
			}
			string text2 = "";
			if (ItemData.nWeaponID < num && num < ItemData.nPetID)
			{
				text2 = "";
			}
			else if (ItemData.nPetID <= num && num < ItemData.nCoinID)
			{
				text2 = "";
			}
			else if (ItemData.nRnd_Common <= num && num <= ItemData.nRnd_Legend)
			{
				text2 = string.Format("x{0}", num2);
			}
			else if (ItemData.nRnd_Common_Weapon <= num && num <= ItemData.nRnd_Weapon)
			{
				text2 = string.Format("x{0}", num2);
			}
			else if (ItemData.nRnd_Cloth_Normal <= num && num <= ItemData.nRnd_Weapon_Normal)
			{
				text2 = string.Format("x{0}", num2);
			}
			else if (ItemData.nCoinID == num || ItemData.nRubyID == num || ItemData.nPetRStone == num || ItemData.nLoonID == num)
			{
				// Currency amounts get thousands separators, so 150000 shows as "150,000"; ids in
				// no listed range get an empty label.
				text2 = string.Format("{0:#,##0}", num2);
			}
			component2.text = text2;
		}
		this.doubleRewardButton.interactable = this.bOnce;
	}

	public void CheckDayPresent(bool isDouble)
	{
		if (this.bOnce)
		{
			// Claims the first unchecked day, and does nothing when every day is checked. Clearing
			// bOnce limits this to one claim until bOnce is set again.
			int num = AppData.liDayChecks.IndexOf(0);
			if (num > -1)
			{
				this.bOnce = false;
				string[] array = DailyInfo.liDailyIDCount[num];
				int num2 = int.Parse(array[1]);
				// A doubled claim of count 50 posts "id+100/".
				num2 = (isDouble ? (num2 * 2) : num2);
				AppData.liDayChecks[num] = 1;
				AppData.nCheck_Days++;
				AppData.strPrevCheckedDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
				AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_DailyPresent_Title"), string.Format("{0}+{1}/", array[0], num2));
				GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
				AppData.Save();
				this.RefleshCheck();
			}
		}
	}

	public void CheckWeekPresent()
	{
		// Zero also passes this test, and 28 days passes both this test and the monthly one.
		if ((int)AppData.nCheck_Days % 7 == 0)
		{
			AppData.nCheck_Weeks++;
		}
		this.RefleshCheck();
	}

	public void CheckMonthPresent()
	{
		if ((int)AppData.nCheck_Days % 28 == 0)
		{
			AppData.nCheck_Months++;
			AppData.nDailyLoopCount += 1;
		}
		this.RefleshCheck();
	}

	public void OnDoubleClick()
	{
		if (ZYAdAggregate.instance.IsVideoAvaliable("视频"))
		{
			Action openAction = delegate()
			{
				this.CheckDayPresent(true);
				this.nState = 2;	// as OnBtnClose: the lobby waits for it before offline gold
				this.Close();
				SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_DoubleReward_Complete"), null, null, true);
			};
			ZYAdAggregate.instance.ShowVideo(openAction, null, "视频");
		}
		else
		{
			SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"), null, null, true);
		}
	}

	public void OnBtnClose()
	{
		// This has no effect if a claim already happened through the video path, because bOnce is
		// then false.
		this.CheckDayPresent(false);
		this.nState = 2;
		this.Close();
	}

	public static DateCheckPopup instance;

	public Button doubleRewardButton;

	public GameObject[] cells;

	public bool bOnce;

	public int nState;
}
