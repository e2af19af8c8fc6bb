/*
 * Shows and sells a daily package. While AppData.nDailyPackOffset is -1, the label shows the store
 * price and Buy starts the purchase. Otherwise the label shows a count derived from the day
 * values, and Buy only shows a caution.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopDailyPackageContent : MonoBehaviour
{
    public string strProductID = "";

    public Text txtTip;
    public Text priceStrText;

    void Start()
    {
        Reflesh();
    }

    public void Reflesh()
    {
        if ((int)AppData.nDailyPackOffset == -1)
        {
            priceStrText.text = InAppManager.Instance.GetPrice_String(strProductID);
        }
        else
        {
            // Example: nDailyPackDayCount 30 and an offset of 4 give 30 - (4 + 1) = 25 in the
            // format.
            priceStrText.text = string.Format(LocalizedDiscription.GetDiscript("disc_GetDailyPack_Count"), (int)AppData.nDailyPackDayCount - ((int)AppData.nDailyPackOffset + 1));
        }

        txtTip.text = string.Format("{0}", LocalizedDiscription.GetDiscript("disc_Package_Daily2"));
    }

    public void Buy()
    {
        if ((int)AppData.nDailyPackOffset == -1)
        {
            InAppManager.Instance.Buy(strProductID);
        }
        else
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_GetDailyPack_Remain_Caution"));
            return;
        }       
    }
}
