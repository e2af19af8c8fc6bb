/*
 * Shows one achievement row and handles claiming its reward. Init binds the row to an achievement
 * entry and to the key and target value that ArchivePopup holds for it, then calls Reflesh.
 * Reflesh redraws the gauge, the label and the reward icons, and moves nState from 0 to 1 once the
 * achievement's condition holds. OnBtnGetPresent moves state 1 to 2. Random-box rewards go through
 * FailedGet into the gacha popup, which calls back into RndClothGetter. Every other reward opens
 * the present popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class ArchiveContent : MonoBehaviour {
    /// <summary>
    /// Index 1 is shown only while nState is 1, when the reward can be claimed. Index 0 is shown in
    /// every other state.
    /// </summary>
    public Sprite[] sprBtnState;
    public ArchiveDatas.ArchiveData arc;
    public int nID;
    /// <summary>
    /// Target count for the achievement. It is the gauge's denominator and the right side of the
    /// "cur/max" label.
    /// </summary>
    public int nCheckArchiveParamValue;
    public string strRefArchiveParamKey = "";
    /// <summary>
    /// Tier from 0 to 4 picked in OnBtnGetPresent. It is passed as both the minimum and the maximum
    /// of the gacha roll, so the roll stays in that one tier.
    /// </summary>
    int nAfterFailed = 0;

    /// <summary>
    /// The id is 1-based for the popup arrays, so id 3 reads keys[2] and maxs[2]. Init must run
    /// before Reflesh or OnBtnGetPresent, because both rely on the fields set here.
    /// </summary>
    public void Init(int _id)
    {
        
        this.nID = _id;
        this.arc = ArchiveDatas.dicArchs[nID];
        this.strRefArchiveParamKey = ArchivePopup.instance.keys[nID - 1];
        this.nCheckArchiveParamValue = ArchivePopup.instance.maxs[nID - 1];
        Reflesh();
    }

    public void Reflesh()
    {
        // Children are looked up by fixed names, so the row's prefab must contain every one of
        // these objects.
        GameObject _icon0 = transform.Find("iconb1").gameObject;
        GameObject _icon1 = transform.Find("iconb2").gameObject;
        Button _btn = transform.Find("okay").gameObject.GetComponent<Button>();
        Image _gauge = transform.Find("per").Find("g").gameObject.GetComponent<Image>();
        Image _prodIcon0 = _icon0.transform.Find("icon").gameObject.GetComponent<Image>();
        Image _prodIcon1 = _icon1.transform.Find("icon").gameObject.GetComponent<Image>();
        Text _tx0 = _prodIcon0.transform.Find("Text").gameObject.GetComponent<Text>();
        Text _tx1 = _prodIcon1.transform.Find("Text").gameObject.GetComponent<Text>();
        string[] strBtn = new string[2] {
            LocalizedDiscription.GetDiscript("disc_ArcPresent_Get"),
            LocalizedDiscription.GetDiscript("disc_ArcPresent_Geted"),
        };

        if (arc != null)
        {
            string key = this.strRefArchiveParamKey;
            int _curTrg = ArchiveDatas.dicArchiveParams[key];
            int _maxTrg = this.nCheckArchiveParamValue;
            // For example, 30 of 50 gives a fill of 0.6 and the label "30/50".
            float _per = (float)_curTrg / (float)_maxTrg;

            // The state only moves forward from 0 to 1 here, using the entry's prop check on the
            // current count. States 1 and 2 are left as they are.
            if (arc.nState == 0)
            {
                arc.nState = arc.prop(_curTrg) ? 1 : 0;
            }

            _btn.image.overrideSprite = sprBtnState[arc.nState==1?1:0];
            // States 0 and 1 show the "get" text, and state 2 shows the "claimed" text.
            _btn.GetComponentInChildren<Text>().text = arc.nState < 2 ? strBtn[0] : strBtn[1];
            _gauge.fillAmount = _per;
            transform.Find("label").gameObject.GetComponent<Text>().text = LocalizedDiscription.GetDiscript(arc.strArchiveLabel);
            transform.Find("per").Find("percent").gameObject.GetComponent<Text>().text = string.Format("{0}/{1}", _curTrg, _maxTrg);

            _prodIcon0.overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(arc.liProductIDs[0].ToString());
            _tx0.text = arc.liProductCounts[0].ToString();
            // The second reward slot is used only when there are at least two counts. Otherwise
            // its icon is hidden, and nothing in this method turns it back on.
            if (arc.liProductCounts.Count > 1)
            {
                _prodIcon1.overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(arc.liProductIDs[1].ToString());
                _tx1.text = arc.liProductCounts[1].ToString();
            }
            else
            {
                _icon1.SetActive(false);
            }
        }
    }

    public void OnBtnGetPresent()
    {
        bool _allow = true;

        if (arc != null && arc.nState == 1)
        {
            // The state is set to 2 before any reward is shown, so a second press does nothing.
            arc.nState = 2;
            ArchivePopup.instance.current_arc = arc;
            for (int i = 0; i < arc.liProductIDs.Count; i++)
            {
                // Each random-box code maps to a tier: Common 0, UnCommon 1, Rear 2, Unique 3,
                // Legend 4.
                if (arc.liProductIDs[i].Equals((int)ItemData.nRnd_Common))
                {
                    _allow = false;
                    nAfterFailed = 0;
                    FailedGet();
                }
                else if (arc.liProductIDs[i].Equals((int)ItemData.nRnd_UnCommon))
                {
                    _allow = false;
                    nAfterFailed = 1;
                    FailedGet();
                }
                else if (arc.liProductIDs[i].Equals((int)ItemData.nRnd_Rear))
                {
                    _allow = false;
                    nAfterFailed = 2;
                    FailedGet();
                }
                else if (arc.liProductIDs[i].Equals((int)ItemData.nRnd_Unique))
                {
                    _allow = false;
                    nAfterFailed = 3;
                    FailedGet();
                }
                else if (arc.liProductIDs[i].Equals((int)ItemData.nRnd_Legend))
                {
                    _allow = false;
                    nAfterFailed = 4;
                    FailedGet();
                }
            }
            // The present popup opens only when no reward is a random box.
            if (_allow)
            {
                ArchivePopup.instance.OnPresentPopup();
            }
        }
    }
    /// <summary>
    /// Gacha callback registered as procAct. It converts the received object to an item code, looks
    /// up that item's name and icon, and falls back to tempIcon when no icon matches. It then
    /// reopens the gacha popup with the same tier and registers itself again.
    /// </summary>
    public void RndClothGetter(object _obj)
    {
        int nCode = -1;
        string strCloth = "";

        nCode = Convert.ToInt32(_obj);
        strCloth = (string)AppData.GetItemData(nCode).strName;

        Sprite sprIcon = ShopPopup.instance.itemicons.Find(idx=> idx.name.Equals(string.Format("icon_{0}", strCloth)));
        UserInventory.Inventory.InventoryCell invenMatch = ItemStates.liInven.Find(c => c.nID.Equals(nCode));

        ArchivePopup.instance.OffPresentPopup();
        ShopPopup.instance.GachaCanvas_Main.SetActive(true);
        ShopPopup.instance.EffectCanvas_Main.SetActive(true);

        GaChaPopup.instance.procAct = new ServerlessManager.Getter(this.RndClothGetter);
        GaChaPopup.instance.nMin = nAfterFailed;
        GaChaPopup.instance.nMax = nAfterFailed;
        GaChaPopup.instance.nCost = 999999;
        GaChaPopup.instance.nCount = 1;
        GaChaPopup.instance.strName = strCloth;
        GaChaPopup.instance.code = nCode;
        GaChaPopup.instance.type = 1;
        GaChaPopup.instance.sprIcon = (sprIcon == null) ? ShopPopup.instance.tempIcon : sprIcon;

        GaChaPopup.instance.Show();
    }
    public void FailedGet()
    {
        int nCode = -1;
        string strCloth = "";

        // The tier from OnBtnGetPresent is used as both bounds, with a count of 1.
        nCode = (int)GaChaPopup.LetsGaChaBox_Cloth(nAfterFailed, nAfterFailed, 1);
        strCloth = (string)AppData.GetItemData(nCode).strName;

        Sprite sprIcon = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", strCloth)));
        UserInventory.Inventory.InventoryCell invenMatch = ItemStates.liInven.Find(c => c.nID.Equals(nCode));

        ArchivePopup.instance.OffPresentPopup();
        ShopPopup.instance.GachaCanvas_Main.SetActive(true);
        ShopPopup.instance.EffectCanvas_Main.SetActive(true);

        GaChaPopup.instance.procAct = new ServerlessManager.Getter(this.RndClothGetter);
        GaChaPopup.instance.nMin = nAfterFailed;
        GaChaPopup.instance.nMax = nAfterFailed;
        GaChaPopup.instance.nCost = 999999;
        GaChaPopup.instance.nCount = 1;
        GaChaPopup.instance.strName = strCloth;
        GaChaPopup.instance.code = nCode;
        GaChaPopup.instance.type = 1;
        GaChaPopup.instance.sprIcon = (sprIcon==null)? ShopPopup.instance.tempIcon : sprIcon;

        GaChaPopup.instance.Show();
    }
}
