/*
 * Checks a typed coupon code. A known, unused code is handed to CouponPresentPopup, which shows
 * its rewards; otherwise txtAsk shows an error message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CouponPopup : MonoBehaviour
{
	public void Init()
	{
		present.Init();
		OnBtnClose();
	}

	public void Show()
	{
		txtAsk.text = "쿠폰번호를 정확히 입력해주세요.";
		gameObject.SetActive(true);
	}

	public void OnBtnOk()
	{
		string text = iptCoupon.text;
		// Remove(index) drops everything from the first line break onward, so "ABCD\r\n" becomes
		// "ABCD".
		if (text.IndexOf('\r') > -1)
		{
			text = text.Remove(text.IndexOf('\r'));
		}
		if (text.IndexOf('\n') > -1)
		{
			text = text.Remove(text.IndexOf('\n'));
		}
		int num = 0;
		if (CouponDB.Compare(text))
		{
			num = 1;
		}
		if (num == 1)
		{
			// State 0 means not yet redeemed; CouponPresentPopup.OnBtnOk writes 1 after granting.
			if (CouponDB.GetState(text) == 0)
			{
				txtAsk.text = "쿠폰번호 입력 성공!";
				present.strCoupon = text;
				present.Show();
			}
			else
			{
				txtAsk.text = "사용한 쿠폰번호입니다.";
			}
		}
		else
		{
			txtAsk.text = "잘못된 쿠폰번호입니다.";
		}
	}

	public void OnBtnClose()
	{
		gameObject.SetActive(false);
	}

	public CouponPresentPopup present;

	public Text txtAsk;

	public InputField iptCoupon;
}
