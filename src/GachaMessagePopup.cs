/*
 * Shows a confirm dialog with OK, Cancel and an optional card button, each of which runs its
 * stored callback and then closes. ShowMsg stores the OK and Cancel callbacks; procCard and nCard
 * must be set beforehand for the card button to appear.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GachaMessagePopup : Popup
{
	public static GachaMessagePopup instance;

	public Text txtBody;
	public int nCard;
	public Button OK;
	public Button Cancel;
	public Button btnCard;

	string strText = "";

	public Action procCard;
	Action procOk;
	Action procCancel;

	// Use this for initialization
	void Awake()
	{
		instance = this;

		Init();
	}

	public void ShowMsg(string _text, Action _ok = null, Action _cancel = null)
	{
		strText = _text;
		procOk = _ok;
		procCancel = _cancel;

		txtBody.text = strText;
		// When the card button is shown, OK and Cancel move out to x ±191 to make room; otherwise
		// they sit at ±133.
		if (nCard > 0 && procCard != null)
		{
			btnCard.gameObject.SetActive(nCard > 0);
			OK.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(191f, -97f);
			Cancel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-191f, -97f);
		}
		else
		{
			btnCard.gameObject.SetActive(false);
			OK.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(133f, -97f);
			Cancel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-133f, -97f);
		}

		Show();
	}

	public void OnBtnOk()
	{
		if (procOk != null)
		{
			procOk();
		}
		Close();
	}

	public void OnBtnCancel()
	{
		if (procCancel != null)
		{
			procCancel();
		}
		Close();
	}

	public void OnBtnCard()
	{
		if (procCard != null)
		{
			procCard();
		}
		Close();
	}
}
