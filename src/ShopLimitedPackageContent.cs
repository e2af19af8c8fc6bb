/*
 * Sells a limited in-app package: Start shows its store price, Buy purchases by product ID, and
 * ViewDetail opens DetailPackagePopup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopLimitedPackageContent : MonoBehaviour
{
    public string strProductID = "";
    public string strDetail_Title = "";
    public string strDetail_Body = "";

    public Text priceStrText;

    void Start()
    {
        priceStrText.text = InAppManager.Instance.GetPrice_String(strProductID);
    }

    public void Buy()
    {
        InAppManager.Instance.Buy(strProductID);
    }

    public void ViewDetail()
    {
        // The two fields are localization keys. procBuy is set to this slot's Buy before Show.
        DetailPackagePopup.instance.strTitle = LocalizedDiscription.GetDiscript(strDetail_Title);
        DetailPackagePopup.instance.strBody = LocalizedDiscription.GetDiscript(strDetail_Body);
        DetailPackagePopup.instance.strProductID = strProductID;
        DetailPackagePopup.instance.procBuy = Buy;

        DetailPackagePopup.instance.Show();
    }
}
