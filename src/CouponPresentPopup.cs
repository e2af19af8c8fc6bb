/*
 * Shows the reward slots tied to a redeemed coupon code and, on confirm, mails them to the local
 * post box and marks the coupon as used. Show fills up to four code/count slots from the matching
 * branch, then draws one frame per filled slot. OnBtnOk turns the filled slots into an item string
 * and sends it, and OnBtnClose resets every slot to empty. Slot values are anti-cheat obscured
 * types, read through GetDecrypted.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class CouponPresentPopup : MonoBehaviour
{
	public void Init()
	{
		OnBtnClose();
	}

	public void Show()
	{
		SoundManager.Instance.Play("sfx_reward&achieve_01");
		// Rewards are granted only before a fixed cutoff. After it, or when no branch matches,
		// every slot keeps its reset code of -1 and all frames are hidden.
		if (GameTime.Now < new DateTime(2019, 6, 30))
		{
			// Only the first matching branch applies, and slots a branch does not set stay empty
			// from the last OnBtnClose; for example "4318" fills slots 0 and 1 and leaves 2 and 3
			// at -1.
			if (CouponDB.Compare("2844", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9019;
				this.nCounts[0] = 50;
			}
			else if (CouponDB.Compare("4318", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9019;
				this.nCounts[0] = 80;
				this.nCodes[1] = 9002;
				this.nCounts[1] = 10;
			}
			else if (CouponDB.Compare("1838", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9019;
				this.nCounts[0] = 100;
				this.nCodes[1] = 9002;
				this.nCounts[1] = 15;
				this.nCodes[2] = 9003;
				this.nCounts[2] = 30;
			}
			else if (CouponDB.Compare("3226", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9001;
				this.nCounts[0] = 150000;
			}
			else if (CouponDB.Compare("9098", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9001;
				this.nCounts[0] = 150000;
				this.nCodes[1] = 9018;
				this.nCounts[1] = 5;
			}
			else if (CouponDB.Compare("1228", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9001;
				this.nCounts[0] = 150000;
				this.nCodes[1] = 9018;
				this.nCounts[1] = 5;
				this.nCodes[2] = 9017;
				this.nCounts[2] = 5;
			}
			else if (CouponDB.Compare("9018", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9019;
				this.nCounts[0] = 20;
				this.nCodes[1] = 9001;
				this.nCounts[1] = 50000;
			}
			else if (CouponDB.Compare("2084", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9019;
				this.nCounts[0] = 30;
				this.nCodes[1] = 9001;
				this.nCounts[1] = 100000;
			}
			else if (CouponDB.Compare("3128", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9019;
				this.nCounts[0] = 100;
				this.nCodes[1] = 9001;
				this.nCounts[1] = 150000;
			}
			else if (CouponDB.Compare("2297", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9023;
				this.nCounts[0] = 10;
				this.nCodes[1] = 9022;
				this.nCounts[1] = 10;
			}
			else if (CouponDB.Compare("8081", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9018;
				this.nCounts[0] = 5;
				this.nCodes[1] = 9017;
				this.nCounts[1] = 5;
			}
			else if (CouponDB.Compare("7760", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9018;
				this.nCounts[0] = 10;
				this.nCodes[1] = 9017;
				this.nCounts[1] = 10;
			}
			else if (CouponDB.Compare("8551", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9003;
				this.nCounts[0] = 30;
			}
			else if (CouponDB.Compare("8439", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9003;
				this.nCounts[0] = 50;
			}
			else if (CouponDB.Compare("9217", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9003;
				this.nCounts[0] = 100;
			}
			else if (CouponDB.Compare("4568", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9002;
				this.nCounts[0] = 10;
			}
			else if (CouponDB.Compare("5583", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9002;
				this.nCounts[0] = 30;
			}
			else if (CouponDB.Compare("2939", this.strCoupon))
			{
				this.strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				this.nCodes[0] = 9002;
				this.nCounts[0] = 100;
			}
		}
		// Frames needs at least four entries, each with children named "Image" and "Text"; code -1
		// marks an empty slot.
		for (int i = 0; i < 4; i++)
		{
			if (this.nCodes[i] == -1)
			{
				this.Frames[i].SetActive(false);
			}
			else
			{
				this.Frames[i].SetActive(true);
				Image component = this.Frames[i].transform.Find("Image").gameObject.GetComponent<Image>();
				Text component2 = this.Frames[i].transform.Find("Text").gameObject.GetComponent<Text>();
				component.overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(this.nCodes[i].GetDecrypted().ToString());
				component2.text = this.nCounts[i].GetDecrypted().ToString();
			}
		}
		gameObject.SetActive(true);
	}

	public void OnBtnOk()
	{
		// Each filled slot appends "code+count/", so codes 9019 and 9002 with counts 80 and 10
		// give "9019+80/9002+10/"; with no filled slot the string stays empty.
		ObscuredString obscuredString = "";
		for (int i = 0; i < 4; i++)
		{
			if (this.nCodes[i] != -1)
			{
				obscuredString += string.Format("{0}+{1}/", this.nCodes[i].GetDecrypted(), this.nCounts[i].GetDecrypted());
			}
		}
		// The string must be built before OnBtnClose, which replaces nCodes and nCounts; the post
		// box is saved and the coupon marked before closing.
		AppData.SendPost_LocalToLocal(this.strBody.GetDecrypted(), obscuredString.GetDecrypted());
		GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
		// State 1 makes CouponPopup report the code as already used when it is entered again.
		CouponDB.SetState(this.strCoupon, 1);
		this.OnBtnClose();
	}

	public void OnBtnClose()
	{
		// This reset has to run before the next Show, because Show only writes the slots its
		// branch needs.
		this.strBody = "";
		this.nCodes = new ObscuredInt[]
		{
			-1,
			-1,
			-1,
			-1
		};
		this.nCounts = new ObscuredInt[]
		{
			0,
			0,
			0,
			0
		};
		gameObject.SetActive(false);
	}

	public GameObject[] Frames;

	/// <summary>
	/// Set by CouponPopup before Show, matched against each code, and written back through
	/// CouponDB.SetState.
	/// </summary>
	public string strCoupon = "";

	public ObscuredString strBody = "";

	/// <summary>
	/// Four reward slots, index-aligned with nCounts and Frames; -1 means empty.
	/// </summary>
	public ObscuredInt[] nCodes = new ObscuredInt[]
	{
		-1,
		-1,
		-1,
		-1
	};

	public ObscuredInt[] nCounts = new ObscuredInt[]
	{
		0,
		0,
		0,
		0
	};
}
