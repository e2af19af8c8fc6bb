/*
 * Fills a package detail panel from strTitle, strBody and strProductID, which the caller sets
 * before Show, and shows the store price for that product.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DetailPackagePopup : Popup
{
	public static DetailPackagePopup instance;

	public string strTitle = "";
	public string strBody = "";
	public string strProductID = "";
	public Action procBuy;

	public Text txtName;
	public Text txtList;
	public Text txtBody;
	public Button btnBuy;

	void Awake()
	{
		instance = this;
		Init();
	}

	public override void Show()
	{
		txtName.text = strTitle;
		txtBody.text = strBody;
		txtList.text = LocalizedDiscription.GetDiscript("disc_Package_Legend_Body");
		btnBuy.GetComponentInChildren<Text>(true).text = InAppManager.Instance.GetPrice_String(strProductID);
		if (procBuy != null)
		{
			// Existing listeners are cleared so only the current procBuy runs; when procBuy is
			// null, the earlier listeners stay.
			btnBuy.onClick.RemoveAllListeners();
			btnBuy.onClick.AddListener(() => { procBuy(); });
		}

		base.Show();
	}
}
