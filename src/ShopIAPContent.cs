/*
 * Shows one in-app product's store price when the object starts, and buys it through InAppManager
 * on Buy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopIAPContent : MonoBehaviour
{
    public string strProductID = "";

    public Text priceStrText;

    void Start()
    {
        Reflesh();
    }

    public void Reflesh()
    {
        priceStrText.text = InAppManager.Instance.GetPrice_String(strProductID);
    }

    public void Buy()
    {
        InAppManager.Instance.Buy(strProductID);
    }
}
