/*
 * Shows the next step of a three-step opening package. AppData.nOpenPackageState chooses which
 * product, picture, name sprite, description and price are shown. Once the state reaches 2, the
 * shop popup rebuilds its package page instead. Buy requests the shown product and then refreshes
 * the display.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class ShopOpenPackageContent : MonoBehaviour
{
    public string[] strProductIDs = {"", "", ""};
    [SerializeField] private string[] strProductDisc = {"disc_Package_Open1", "disc_Package_Open2", "disc_Package_Open3"};
    public Image imgProduct;
    public Image imgProductName;
    public Text txtDisc;
    public Sprite[] sprProduct;
    public Sprite[] sprProductName;
    public Text priceStrText;
    // Start is called before the first frame update
    void Start()
    {
        Reflesh();
    }

    public void Reflesh()
    {
        if (AppData.nOpenPackageState < 2)
        {
            gameObject.SetActive(true);
            // State s shows index s + 1. Name sprites are grouped three per language, so for
            // Local_Eng (1) and state 0 the index is 1 * 3 + 1 = 4.
            ObscuredInt targets = AppData.nOpenPackageState + 1;
            ObscuredInt nameset = ((int) LocalizedDiscription.eType) * 3;
            Sprite sprName = sprProductName[nameset + targets];
            imgProduct.overrideSprite = sprProduct[targets];
            imgProductName.overrideSprite = sprName;
            // The name image is resized to the sprite's texture rect so that names of different
            // sizes are not stretched.
            imgProductName.gameObject.GetComponent<RectTransform>().sizeDelta = sprName.textureRect.size;
            txtDisc.text = string.Format("<color=#{0}>{1}</color>", "009797ff", LocalizedDiscription.GetDiscript(strProductDisc[targets]));
            priceStrText.text = InAppManager.Instance.GetPrice_String(strProductIDs[targets]);
        }
        else
        {
            ShopPopup.instance.RefleshPackagePage();
        }
    }

    public void Buy()
    {
        if (AppData.nOpenPackageState < 2)
        {
            InAppManager.Instance.Buy(strProductIDs[AppData.nOpenPackageState + 1]);
            Reflesh();
        }
    }
}
