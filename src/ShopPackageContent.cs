/*
 * Shows a product's store price and passes purchases to InAppManager. When isOnce is set, a stored
 * "<id>_complete" flag hides the entry on enable and makes Buy show a caution message instead of
 * buying.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class ShopPackageContent : MonoBehaviour
{
    public string strProductID = "";
    public Text priceStrText;
    public bool isOnce = false; // 1회 구매 전용
    void OnEnable()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (isOnce && ObscuredPrefs.GetBool(strProductID + "_complete", false))
        {
            gameObject.SetActive(false);
        }
        // The price text is written even when the entry has just been hidden.
        priceStrText.text = InAppManager.Instance.GetPrice_String(strProductID);
    }

    public void Buy()
    {
        if (isOnce && ObscuredPrefs.GetBool(strProductID + "_complete", false))
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_OnceCautionPop"));
            return;
        }
        
        InAppManager.Instance.Buy(strProductID);
    }
}
