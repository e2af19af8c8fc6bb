/*
 * Runs the card-reveal popup for a gacha draw and stores what was drawn. Show resets the cards,
 * then plays the Anim_before intro of light, circle and flash effects. That intro either waits for
 * taps or flips the single card itself, and at its end calls ItemToLocalInventory. Each flip runs
 * BackToFront and CardSpark together, and the spark's callback places the buttons by comparing the
 * reveal counter nClick with nCount. A redraw charges 75% of nCost in coin or ruby, checks bag
 * room or grows the bag, then rolls new item ids with the static LetsGaChaBox methods and passes
 * them to procAct. The public fields code, codes, sprIcon, sprIcons, strName and nCost are read
 * here but never set here.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

/////////////////////////////////////////////////////////////
// 가챠 시스템 팝업
/////////////////////////////////////////////////////////////

public class GaChaPopup : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. AfterFailedGet_n reads instance.normOrPrim, so it uses the latest awakened
    /// popup's setting rather than this one's.
    /// </summary>
    public static GaChaPopup instance = null;

    //Setting Values
    public Sprite sprBack;
    public Image imgIcon;
    /// <summary>
    /// ResetUI and AfterAnim_All index 0..9, so this array needs at least ten entries.
    /// </summary>
    public Image[] imgIcons;
    /// <summary>
    /// Shows the touch prompt after ResetUI and the item name once a card's spark ends.
    /// </summary>
    public Text txtName;

    /// <summary>
    /// Sprite put on the single card's "front" child when it is revealed.
    /// </summary>
    public Sprite sprIcon;
    /// <summary>
    /// Indexed by card position in AfterAnim_multi, so it needs an entry for each of the ten cards.
    /// </summary>
    public List<Sprite> sprIcons = new List<Sprite>();
    /// <summary>
    /// Forms the localisation key "disc_{strName}" shown after the single card is revealed.
    /// </summary>
    public string strName;
    /// <summary>
    /// Sprites swapped onto the redraw button by SetReButtonSpr.
    /// </summary>
    public Sprite[] sprRE;

    public GameObject After_Eff;

    public GameObject effect_get;
    public GameObject bg_get;

    /// <summary>
    /// Hidden by ResetUI and shown again by Ok and NoResize.
    /// </summary>
    public GameObject[] outs;

    public GameObject MCircle;
    public GameObject InLight;
    public GameObject MCircle_glow;

    public GameObject AllButton;
    public GameObject ReButton;
    public GameObject OkButton;

    public GameObject Back;
    public GameObject Resize;

    /// <summary>
    /// Invoked with a single decrypted int in AfterFailedGet_1 and with a List&lt;ObscuredInt&gt;
    /// in AfterFailedGet_n.
    /// </summary>
    public ServerlessManager.Getter procAct;

    /// <summary>
    /// Only the values 1 and 10 are handled by the button layout, the inventory write and the
    /// redraw paths.
    /// </summary>
    public int nCount = 1;
    /// <summary>
    /// Counts reveals since the last ResetUI. With nCount 1, nClick &gt;= 0 always holds, so the
    /// buttons appear after the first reveal. With nCount 10 they appear once nClick reaches 9.
    /// </summary>
    private int nClick;
    public int nMin;
    public int nMax;
    /// <summary>
    /// Base price. A redraw costs (int)(nCost * 0.75f), e.g. 1000 gives 750. The value 999999 hides
    /// the redraw button and shows the Back panel.
    /// </summary>
    public int nCost;
    
    /// <summary>
    /// Chooses the roll: 0 uses LetsGaChaBox_Weapon, 1 uses LetsGaChaBox_Cloth. Any other value
    /// rolls nothing.
    /// </summary>
    public int type;
    /// <summary>
    /// Id of the single card's item. Ids at or above ItemData.nPetID skip the tap step and the
    /// redraw button.
    /// </summary>
    public int code;
    /// <summary>
    /// 0 pays in coin with the normal rank table; 1 pays in ruby with the premium table.
    /// </summary>
    public int normOrPrim;

    /// <summary>
    /// Written by AddInven and read by AfterResize straight after, to decide whether the paid
    /// redraw runs.
    /// </summary>
    private bool bAfterResize;
    /// <summary>
    /// When this or bCard is set, a reveal offers only the centred Ok button and no redraw.
    /// </summary>
    public bool bAD;
    public bool bCard;

    /// <summary>
    /// Item ids added to the inventory besides code when nCount is 10.
    /// </summary>
    public ObscuredInt[] codes = new ObscuredInt[10];

    // Awake
    void Awake()
    {
        // Must run before AfterFailedGet_n, which reads normOrPrim through this static.
        instance = this;

        transform.position = Vector3.zero;
        transform.localPosition = Vector3.zero;
        effect_get.transform.position = Vector3.zero;

        effect_get.SetActive(false);
        // The particle system is stopped before its object is hidden, so a later Play starts it
        // fresh.
        InLight.GetComponent<ParticleSystem>().Stop();
        bg_get.SetActive(false);
        InLight.SetActive(false);

        MCircle.SetActive(false);
        MCircle_glow.SetActive(false);

        After_Eff.SetActive(false);

        AllButton.SetActive(false);
        ReButton.SetActive(false);
        OkButton.SetActive(false);

        Resize.SetActive(false);

        // The popup hides itself here and stays hidden until ResetUI reactivates it.
        this.gameObject.SetActive(false);

        // Dereferences ShopPopup.instance, so the shop popup must already be set up when this
        // Awake runs.
        ShopPopup.instance.GachaCanvas_Main.SetActive(false);
        ShopPopup.instance.EffectCanvas_Main.SetActive(false);
    }

    public void ResetUI()
    {
        // Reactivates the popup, since Awake left it inactive.
        this.gameObject.SetActive(true);

        effect_get.SetActive(false);
        bg_get.SetActive(false);
        InLight.SetActive(false);
        MCircle.SetActive(false);
        MCircle_glow.SetActive(false);

        After_Eff.SetActive(false);

        AllButton.SetActive(false);
        ReButton.SetActive(false);
        OkButton.SetActive(false);

        Resize.SetActive(false);

        // Restarts the reveal count that button visibility depends on.
        nClick = 0;

        for (int i = 0; i < outs.Length; i++)
        {
            outs[i].SetActive(false);
        }

        imgIcon.GetComponent<Button>().interactable = true;
        imgIcon.sprite = sprBack;
        imgIcon.color = Color.white;
        // A front image with alpha 0 marks a card as unrevealed; AfterAnim_All looks for exactly
        // this colour.
        imgIcon.gameObject.transform.Find("front").gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);

        for (int i = 0; i < 10; i++)
        {
            // The ten small cards show only in the ten-card mode; in the single mode they are
            // hidden but still reset.
            imgIcons[i].gameObject.SetActive(nCount == 10);
            imgIcons[i].GetComponent<Button>().interactable = true;
            imgIcons[i].sprite = sprBack;
            imgIcons[i].color = Color.white;
            imgIcons[i].gameObject.transform.Find("front").gameObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        }

        txtName.text = LocalizedDiscription.GetDiscript("disc_CardTouch");

        // Places the buttons for the mode. Only the ten-card mode positions AllButton.
        if(nCount == 1)
        {
            OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(136f, -289f);
            ReButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-98f, -289f);
        }
        else if(nCount == 10)
        {
            OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -289f);
            ReButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-234f, -289f);

            AllButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -289f);
        }
        // Ok stays disabled until ItemToLocalInventory has saved, so the popup cannot be closed
        // before the items are stored.
        OkButton.GetComponent<Button>().interactable = false;
    }

    public void SetReButtonSpr(int _idx)
    {
        // _idx must be a valid index into sprRE.
        ReButton.transform.Find("Image").gameObject.GetComponent<Image>().overrideSprite = sprRE[_idx];
    }

    public void Show()
    {
        ResetUI();

        // The redraw price label. nCost 1000 gives 750, formatted with group separators by the
        // "N0" format.
        ReButton.transform.Find("Text (1)").gameObject.GetComponent<Text>().text = string.Format("{0:N0}", (int)((float)nCost * 0.75f));

        // For this cost the redraw is hidden, and Back is reset to an opaque black 1280x720 panel
        // at the origin. Ok undoes this.
        if (nCost == 999999)
        {
            ReButton.SetActive(false);

            Back.SetActive(true);
            Back.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            Back.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            Back.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
            Back.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
        }

        // The intro coroutine also calls ItemToLocalInventory at its end. If the popup is
        // deactivated before then, Unity stops the coroutine and nothing is stored.
        StartCoroutine(Anim_before());
        
        CollectionPopup.instance.Alram.SetActive(true);
    }

    /// <summary>
    /// Stores code, and with nCount 10 each entry of codes, as inventory cells of the current user,
    /// then saves both stores and enables Ok.
    /// </summary>
    public void ItemToLocalInventory()
    {
        List<UserInventory.Inventory.InventoryCell> liInven = new List<UserInventory.Inventory.InventoryCell>();


        // Looks for a cell of the current user with the same id.
        var item = ItemStates.liInven.Find(cell => (cell.nID == this.code) && cell.UserID.Equals((string)AppData.strUserID));

        // Only an owned id equal to nEtcID or at or above nCoinID is stacked by count. Any other
        // id always gets a new cell, even when the user already owns one.
        if (item != null && (item.nID == ItemData.nEtcID || item.nID >= ItemData.nCoinID))
        {
            item.nCount++;
            item.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            AppData.SetItemState(AppData.GetItemData(item.nID).strName, (int)EItemState.Have);
        }
        else
        {
            UserInventory.Inventory.InventoryCell cell = new UserInventory.Inventory.InventoryCell();
            // New cells take the current list length as their index, so indices follow insertion
            // order.
            cell.nIdx = ItemStates.liInven.Count;
            cell.nID = this.code;
            cell.Upgrade = 0;
            cell.nCount = 1;
            // The critical value is derived from the item's level via AppData.
            cell.Critical = AppData.SetWeaponCritical((int)AppData.GetItemData(cell.nID).nLevel);
            cell.UserID = (string)AppData.strUserID;

            cell.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            ItemStates.liInven.Add(cell);
            liInven.Add(cell);

            AppData.SetItemState(AppData.GetItemData(cell.nID).strName, (int)EItemState.Have);
        }
        if(nCount == 10)
        {
            for (int i = 0; i < this.codes.Length; i++)
            {
                // Each of the ten ids in codes goes through the same stacking rule as code.
                item = ItemStates.liInven.Find(cell => (cell.nID == this.codes[i]) && cell.UserID.Equals((string)AppData.strUserID));

                if (item != null && (item.nID == ItemData.nEtcID || item.nID >= ItemData.nCoinID))
                {
                    item.nCount++;
                    item.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    AppData.SetItemState(AppData.GetItemData(item.nID).strName, (int)EItemState.Have);
                } else   
                {
                    UserInventory.Inventory.InventoryCell cell = new UserInventory.Inventory.InventoryCell();
                    cell.nIdx = ItemStates.liInven.Count;
                    cell.nID = this.codes[i];
                    cell.Upgrade = 0;
                    cell.nCount = 1;
                    cell.Critical = AppData.SetWeaponCritical((int)AppData.GetItemData(cell.nID).nLevel);
                    cell.UserID = (string)AppData.strUserID;

                    cell.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    ItemStates.liInven.Add(cell);
                    liInven.Add(cell);

                    AppData.SetItemState(AppData.GetItemData(cell.nID).strName, (int)EItemState.Have);
                }
            }
        }

        // Saves app data before the binary inventory file, and only after both calls is Ok
        // enabled.
        AppData.Save();
        AppData.UserInventoryCtrl.SaveInventory_Bin();
        OkButton.GetComponent<Button>().interactable = true;
    }

    public void AfterAnim_single()
    {
        Image img = imgIcon.transform.Find("front").gameObject.GetComponent<Image>();

        // Disabling the button stops a second tap from restarting the flip on the same card.
        imgIcon.GetComponent<Button>().interactable = false;

        img.sprite = sprIcon;
        // The flip and the spark run at the same time; only the spark's callback updates text and
        // buttons.
        StartCoroutine(BackToFront(imgIcon));

        StartCoroutine(CardSpark(imgIcon, () =>
        {
            txtName.text = LocalizedDiscription.GetDiscript(string.Format("disc_{0}", strName));

            // In the ten-card mode the single card only changes the name text and does not count
            // toward nClick.
            if (nCount == 1)
            {
                nClick++;

                // Pets or higher ids, ads and card draws get a lone centred Ok and no redraw.
                if (code >= ItemData.nPetID || bAD || bCard)
                {
                    ReButton.SetActive(false);
                    OkButton.SetActive(true);
                    OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -289f);
                }
                else
                {
                    // With the sentinel cost the redraw button is never shown, and Ok is centred
                    // below instead.
                    if (nCost != 999999)
                        ReButton.SetActive(nClick >= nCount - 1);

                    OkButton.SetActive(nClick >= nCount - 1);

                    if (nCost == 999999)
                    {
                        OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -289f);
                    }

                }
            }
        }));
    }
    public void AfterAnim_multi(int _idx)
    {
        // Needs a "front" child and a sprIcons entry at _idx.
        Image img = imgIcons[_idx].transform.Find("front").gameObject.GetComponent<Image>();

        imgIcons[_idx].GetComponent<Button>().interactable = false;

        img.sprite = sprIcons[_idx];
        StartCoroutine(BackToFront(imgIcons[_idx]));

        StartCoroutine(CardSpark(imgIcons[_idx], () =>
        {
            nClick++;

            // For ad or card draws each reveal shows only a centred Ok, whatever the count.
            if (bAD || bCard)
            {
                AllButton.SetActive(false);
                ReButton.SetActive(false);
                OkButton.SetActive(true);
                OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -289f);
            }

            else
            {
                if (nCost != 999999)
                    ReButton.SetActive(nClick >= nCount - 1);

                OkButton.SetActive(nClick >= nCount - 1);
                // Flip-all stays visible until nClick reaches nCount - 1 (9 in the ten-card mode),
                // when Ok and the redraw replace it.
                AllButton.SetActive(nClick < nCount - 1);

                if (nClick >= nCount - 1)
                {
                    // Once all buttons are shown, Ok and the redraw sit side by side. The sentinel
                    // cost then recentres Ok on its own.
                    OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(136f, -289f);
                    ReButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-98f, -289f);
                }

                if(nCost == 999999)
                {
                    OkButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -289f);
                }

            }

        }));
    }

    public void AfterAnim_All()
    {
        // A card counts as hidden while its front colour still equals the exact value ResetUI gave
        // it; the compare is exact, not approximate.
        if (imgIcon.gameObject.transform.Find("front").gameObject.GetComponent<Image>().color.Equals(new Color(1f, 1f, 1f, 0f)))
        {
            AfterAnim_single();
        }

        // All ten cards are checked in either mode, and each still-hidden card is revealed as if
        // tapped.
        for (int i = 0; i < 10; i++)
        {
            if (imgIcons[i].gameObject.transform.Find("front").gameObject.GetComponent<Image>().color.Equals(new Color(1f, 1f, 1f, 0f)))
            {
                AfterAnim_multi(i);
            }
        }
    }

    public void ReGacha()
    {
        // The redraw costs 75% of nCost, truncated: 1000 gives 750, 999 gives 749.
        int recost = (int)((float)nCost * 0.75f);
        int result = 0;

        if (normOrPrim == 0)
            result = (int)AppData.nCoin - recost;
        else result = (int)AppData.nRuby - recost;

        // The balance is only checked here; the money is taken later, after the player confirms
        // and the bag has room.
        if (result >= 0)
        {
            ResetUI();

            // The parent is hidden while the confirm message is up, and shown again on confirm.
            gameObject.transform.parent.gameObject.SetActive(false);

            // Ok is passed as the other callback of the message.
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_MoreGacha"), () =>
            {
                gameObject.transform.parent.gameObject.SetActive(true);
                // Counts cells through GetDivCell_InventoryList rather than using the raw list.
                List<UserInventory.Inventory.InventoryCell> liInven = ItemStates.Instance.GetDivCell_InventoryList(ItemStates.liInven);

                if (nCount == 1)
                {
                    // A single redraw needs one free slot.
                    if (liInven.Count + 1 <= AppData.nInventoryCapacity)
                    {
                        if (normOrPrim == 0)
                            AppData.nCoin = AppData.nCoin - recost;
                        else
                            AppData.nRuby = AppData.nRuby - recost;

                        ReGacha1();
                    }
                    else
                    {
                        // When the bag is full, nothing is charged; the Resize panel offers
                        // AddInven, which pays through AfterResize, or NoResize.
                        Resize.SetActive(true);
                        Resize.transform.Find("Text").gameObject.GetComponent<Text>().text =
                        System.String.Format("{0}\n{1}", LocalizedDiscription.GetDiscript("disc_FullBagpack"),
                            LocalizedDiscription.GetDiscript("disc_AddInven"));
                    }

                }
                else if (nCount == 10)
                {
                    // A ten-card redraw needs eleven free slots. For example, capacity 100 with 89
                    // cells passes, and 90 cells fails.
                    if (liInven.Count + 10 + 1 <= AppData.nInventoryCapacity)
                    {
                        if (normOrPrim == 0)
                            AppData.nCoin = AppData.nCoin - recost;
                        else
                            AppData.nRuby = AppData.nRuby - recost;

                        ReGachan();
                    }
                    else
                    {
                        Resize.SetActive(true);
                        Resize.transform.Find("Text").gameObject.GetComponent<Text>().text =
                        System.String.Format("{0}\n{1}", LocalizedDiscription.GetDiscript("disc_FullBagpack"),
                            LocalizedDiscription.GetDiscript("disc_AddInven"));
                    }
                }
            }, Ok, false);


        }
        else
        {
            // If the balance is too low, only the coin or ruby caution is shown, and the popup
            // keeps its current state.
            if (normOrPrim == 0)
                TrdMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Coin_Caution"), null, null, true);
            else TrdMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), null, null, true);
        }
    }

    /// <summary>
    /// Grows the inventory only if one more step still fits under nMaxInventoryCapacity. Once the
    /// bag has grown, the redraw runs at once through AfterResize. If the inventory is already at
    /// its limit, only the caution message is shown and bAfterResize stays false, so nothing is
    /// drawn.
    /// </summary>
    public void AddInven()
    {
        if(AppData.nInventoryCapacity + AppData.nOnceAddSizeInventoryCapacity <= AppData.nMaxInventoryCapacity)
        {
            // The capacity before the attempt shows whether OnBtnAddInventory actually grew the
            // bag.
            int nPrevCapacity = (int)AppData.nInventoryCapacity;

            // CollectionPopup is opened if needed so its add-inventory handler can run, then
            // closed again.
            if (!CollectionPopup.instance.isActiveAndEnabled)
            {
                CollectionPopup.instance.Show();
            }

            CollectionPopup.instance.OnBtnAddInventory();
            CollectionPopup.instance.OnBtnClose();
            // Without the rubies for it the bag stays as it was, and nothing is redrawn.
            bAfterResize = AppData.nInventoryCapacity > nPrevCapacity;
        }
        else
        {
            bAfterResize = false;

            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AddInven_Caution"), 
                () => {
                    Ok();
                }, null, true);
        }

        // This runs in both branches; after the else branch bAfterResize is false, so it draws
        // nothing.
        AfterResize();
    }

    public void AfterResize()
    {
        // The redraw is paid here, as ReGacha pays it when the bag has room. The rubies spent on
        // the bag may leave too little for it, and then nothing is drawn.
        int recost = (int)((float)nCost * 0.75f);
        // For example, nCost 1000 gives a recost of 750, so a ruby balance of 700 left after
        // buying the bag draws nothing.
        if(bAfterResize && (normOrPrim == 0 ? (int)AppData.nCoin : (int)AppData.nRuby) >= recost)
        {
            if (normOrPrim == 0)
                AppData.nCoin = AppData.nCoin - recost;
            else
                AppData.nRuby = AppData.nRuby - recost;

            if (nCount == 1)
            {
                ReGacha1();
            }
            else if (nCount == 10)
            {
                ReGachan();
            }
        }
    }

    public void NoResize()
    {
        // Shows the objects ResetUI hid, so the shop shows behind when a resize is declined; the
        // popup's own state is left as it is.
        for (int i = 0; i < outs.Length; i++)
        {
            outs[i].SetActive(true);
        }
    }

    /// <summary>
    /// Both type values lead to the same call, which branches on type itself. Any other type draws
    /// nothing.
    /// </summary>
    public void ReGacha1()
    {
        if (type == 0)
        {
            AfterFailedGet_1();
        }
        if (type == 1)
        {
            AfterFailedGet_1();
        }
    }
  
    public void ReGachan()
    {
        if (type == 0)
        {
            AfterFailedGet_n();
        }
        if (type == 1)
        {
            AfterFailedGet_n();
        }
    }
    
    public void AfterFailedGet_1()
    {
        // If type is neither 0 nor 1, procAct receives -1.
        ObscuredInt nResultNumber = -1;

        if (type == 0)
            nResultNumber = GaChaPopup.LetsGaChaBox_Weapon(nMin, nMax, normOrPrim);
        else if (type == 1)
            nResultNumber = GaChaPopup.LetsGaChaBox_Cloth(nMin, nMax, normOrPrim);

        // The callback gets the plain decrypted id, not the ObscuredInt.
        procAct(nResultNumber.GetDecrypted());
    }

    public void AfterFailedGet_n()
    {
        List<ObscuredInt> arrResultNumber = new List<ObscuredInt>();

        for (int i = 0; i < 10; i++)
        {
            if (type == 0)
                arrResultNumber.Add(GaChaPopup.LetsGaChaBox_Weapon(nMin, nMax, normOrPrim).GetDecrypted());
            else if (type == 1)
                arrResultNumber.Add(GaChaPopup.LetsGaChaBox_Cloth(nMin, nMax, normOrPrim).GetDecrypted());
        }

        // After ten rolls the last result is copied as an eleventh entry, so procAct gets eleven
        // ids.
        int nLastIdx = arrResultNumber[arrResultNumber.Count - 1];

        arrResultNumber.Add(nLastIdx);
        
        // Random.Range with ints excludes its upper bound, so any of the eleven slots, 0..10, may
        // be overwritten. The new roll uses rank index 3 only.
        if (type == 0)
            arrResultNumber[Random.Range(0, arrResultNumber.Count)] = GaChaPopup.LetsGaChaBox_Weapon(3, 3, instance.normOrPrim).GetDecrypted();
        else if (type == 1)
            arrResultNumber[Random.Range(0, arrResultNumber.Count)] = GaChaPopup.LetsGaChaBox_Cloth(3, 3, instance.normOrPrim).GetDecrypted();
        
        procAct(arrResultNumber);
    }

    IEnumerator CardSpark(Image _img, System.Action _after)
    {
        // Child 0 must hold at least two UITweenColor components, played one after the other.
        GameObject child = _img.gameObject.transform.GetChild(0).gameObject;

        child.SetActive(true);

        UITweenColor[] acts = child.GetComponents<UITweenColor>();

        child.GetComponent<Image>().color = acts[0].startColor;

        acts[0].enabled = true;
        acts[0].Restart();
        yield return new WaitForSeconds(acts[0].duration);
        acts[0].enabled = false;

        acts[1].enabled = true;
        acts[1].Restart();
        yield return new WaitForSeconds(acts[1].duration);
        acts[1].enabled = false;

        // The spark colour goes back to the first tween's start before hiding, so the next spark
        // begins from the same state.
        child.GetComponent<Image>().color = acts[0].startColor;

        child.SetActive(false);

        // Runs only if the coroutine reaches its end. Deactivating the object mid-spark stops the
        // coroutine, and the callback then never runs.
        _after();
    }

    IEnumerator BackToFront(Image _img)
    {
        UITweenColor backact = _img.gameObject.GetComponent<UITweenColor>();
        // Child index 1 must be the "front" image that the AfterAnim methods fill, or the wrong
        // child is faded.
        GameObject child = _img.gameObject.transform.GetChild(1).gameObject;
        UITweenColor frontact = child.GetComponent<UITweenColor>();

        _img.color = backact.startColor;
        child.GetComponent<Image>().color = frontact.startColor;

        backact.enabled = true;
        backact.Restart();
        yield return new WaitForSeconds(backact.duration);
        // The turn sound plays between the back fade and the front fade.
        SoundManager.Instance.Play("sfx_gacha_cardturn_01");
        backact.enabled = false;

        frontact.enabled = true;
        frontact.Restart();
        yield return new WaitForSeconds(frontact.duration);
        frontact.enabled = false;

        // The end colours are set explicitly, so the final look does not depend on the tweens
        // landing exactly.
        _img.color = backact.endColor;
        child.GetComponent<Image>().color = frontact.endColor;
    }

    /// <summary>
    /// The timeline: about 1.8s of looping sound and spinning circles, then a flash, effects off
    /// 0.2s later, and the burst 0.5s after that. Roughly 2.5s pass before any card can be tapped.
    /// </summary>
    IEnumerator Anim_before()
    {
        InLight.SetActive(true);
        MCircle.SetActive(true);
        MCircle_glow.SetActive(true);

        MCircle.transform.localPosition = Vector3.zero;
        InLight.transform.localPosition = Vector3.zero;
        MCircle_glow.transform.localPosition = Vector3.zero;

        InLight.GetComponent<ParticleSystem>().Play();
        MCircle.GetComponent<UITweenColor>().enabled = true;
        MCircle.GetComponent<UITweenRotate>().enabled = true;
        MCircle_glow.GetComponent<UITweenColor>().enabled = true;
        MCircle_glow.GetComponent<UITweenRotate>().enabled = true;
        MCircle_glow.GetComponent<UITweenColor>().Restart();
        MCircle_glow.GetComponent<UITweenRotate>().Restart();
        // Looping is turned on before play and off before stop, so the sound repeats only for the
        // 1.8s wait.
        SoundManager.Instance.Loop("sfx_gacha_01", true);
        SoundManager.Instance.Play("sfx_gacha_01");
        yield return new WaitForSeconds(1.8f);
        SoundManager.Instance.Loop("sfx_gacha_01", false);
        SoundManager.Instance.Stop("sfx_gacha_01");
        SoundManager.Instance.Play("sfx_gacha_02");
        // The flash runs alongside the rest; its own 0.2s wait lines its start up with the effects
        // shutting off.
        StartCoroutine(FlashBang());
        yield return new WaitForSeconds(0.2f);
        InLight.GetComponent<ParticleSystem>().Stop();
        InLight.SetActive(false);
        MCircle.SetActive(false);
        MCircle_glow.SetActive(false);

        

        yield return new WaitForSeconds(0.5f);

        effect_get.SetActive(true);

        foreach (ParticleSystem eff in effect_get.GetComponentsInChildren<ParticleSystem>())
        {
            eff.Play();
        }

        After_Eff.SetActive(true);

        // Ids below nPetID get a pop-in scale animation on the card and wait for a tap. Other ids
        // are flipped at once.
        if (code < ItemData.nPetID)
        {
            imgIcon.GetComponent<UITweenScale>().enabled = true;
            imgIcon.GetComponent<UITweenScale>().Restart();
            AllButton.SetActive(false);
            ReButton.SetActive(false);
            OkButton.SetActive(false);
            // The wait is twice the tween's duration before the tween is disabled and the scale
            // reset to one.
            yield return new WaitForSeconds(imgIcon.GetComponent<UITweenScale>().duration * 2f);
            imgIcon.GetComponent<UITweenScale>().enabled = false;
            imgIcon.transform.localScale = Vector3.one;

            if (nCount == 10)
            {
                AllButton.SetActive(true);
            }

        } else
        {
            AfterAnim_single();
        }     

        // Runs only after the intro's waits, so the draw is stored once the cards are on screen.
        ItemToLocalInventory();
    }

    IEnumerator FlashBang()
    {
        float timer = 0f;
        float mtimer = 0.05f;
        yield return new WaitForSeconds(0.2f);
        bg_get.SetActive(true);

        // Rises from dark translucent to white over 0.05s. The factor f grows from 1 to 2.5, so
        // t*f reaches 1 near t=0.55 and Color.Lerp clamps after that. For example, t=0.5 gives
        // f=1.75 and a lerp of 0.875.
        while (timer < mtimer)
        {
            float f = Mathf.Lerp(1f, 2.5f, timer / mtimer);
            bg_get.GetComponent<Image>().color = Color.Lerp(new Color(0f, 0f, 0f, 0.85f), Color.white, (timer / mtimer) * f);
            yield return null;
            timer += Time.deltaTime;
        }

        // The white is held for 0.125s before fading back.
        yield return new WaitForSeconds(0.125f);
        timer = 0f;
        mtimer = 1f;

        // Fades back over 1s with f rising from 1 to 2, reaching full dark near t=0.62. Since
        // timer grows after the yield, the first frame of each loop uses t=0.
        while (timer < mtimer)
        {
            float f = Mathf.Lerp(1f, 2f, timer / mtimer);
            bg_get.GetComponent<Image>().color = Color.Lerp(Color.white, new Color(0f, 0f, 0f, 0.85f), (timer / mtimer) * f);
            yield return null;
            timer += Time.deltaTime;
        }
        // The exact dark colour is set before hiding, since the loop may stop short of it.
        bg_get.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.85f);

        bg_get.SetActive(false);
    }

    public static ObscuredInt LetsGaChaBox_Cloth(int _min, int _max, int _normOrPrim)
	{
		int nResultCode = -1;

		// The normal table has four ranks weighted 0.8/0.15/0.04/0.01.
		List<int> indexs = new List<int>() { 0, 1, 2, 3 };
		List<float> Percents = new List<float>() { 0.8f, 0.15f, 0.04f, 0.01f };

		int nMin = _min;
		int nMax = _max;

		if (_normOrPrim == 1)
		{
			// The premium table adds a fifth rank and gives the first two weight 0, leaving
			// 0.6/0.35/0.05.
			indexs = new List<int>() { 0, 1, 2, 3, 4};
			Percents = new List<float>() { 0f, 0f, 0.6f, 0.35f, 0.05f };
		}

		// An equal min and max fills every slot with that rank's index and weight and widens the
		// range to the whole list. For example, 3,3 on the normal table gives {3,3,3,3}, so rank 3
		// always comes out.
		if (_min == _max)
		{
			int code = indexs[_min];
			float per = Percents[_min];
			for (int i = 0; i < indexs.Count; i++)
			{
				indexs[i] = code;
				Percents[i] = per;
			}

			nMin = 0;
			nMax = indexs.Count - 1;
		}

		// nMax is the highest rank drawn (cards pass 0..4), capped to the list.
		int nRanks = Mathf.Min(nMax + 1, indexs.Count) - nMin;
		// For example, normal table with min 1 and max 3 gives nRanks 3, ranks {1,2,3} and weights
		// {0.15,0.04,0.01}.
		var result = ItemStates.Instance.RandomBox(indexs.GetRange(nMin, nRanks).ToArray(), Percents.GetRange(nMin, nRanks).ToArray());
		// The chosen rank picks the item list for cloth. A rank with no case leaves -1.
		switch (result)
		{
			case (int)EItemRank.COMMON:
				nResultCode = ItemStates.Instance.RandomBox(ItemList.CommonClothList);
				break;
			case (int)EItemRank.UNCOMMON:
				nResultCode = ItemStates.Instance.RandomBox(ItemList.UnCommonClothList);
				break;
			case (int)EItemRank.REAR:
				nResultCode = ItemStates.Instance.RandomBox(ItemList.RearClothList);
				break;
			case (int)EItemRank.UNIQUE:
				nResultCode = ItemStates.Instance.RandomBox(ItemList.UniqueClothList);
				break;
			case (int)EItemRank.LEGEND:
				nResultCode = ItemStates.Instance.RandomBox(ItemList.LegendClothList);
				break;
		}

		// The int converts to ObscuredInt on return.
		return nResultCode;
	}

    /// <summary>
    /// Same rank tables and range rules as LetsGaChaBox_Cloth, but it draws from the weapon lists.
    /// </summary>
    public static ObscuredInt LetsGaChaBox_Weapon(int _min, int _max, int _normOrPrim)
	{
		int nResultCode = -1;

		List<int> indexs = new List<int>() { 0, 1, 2, 3};
		List<float> Percents = new List<float>() { 0.8f, 0.15f, 0.04f, 0.01f };

		int nMin = _min;
		int nMax = _max;

		if (_normOrPrim == 1)
		{
			indexs = new List<int>() { 0, 1, 2, 3, 4};
			Percents = new List<float>() { 0f, 0f, 0.6f, 0.35f, 0.05f};
		}

		if (_min == _max)
		{
			int code = indexs[_min];
			float per = Percents[_min];
			for (int i = 0; i < indexs.Count; i++)
			{
				indexs[i] = code;
				Percents[i] = per;
			}

			nMin = 0;
			nMax = indexs.Count - 1;
		}


		// The range is capped to the table length, as in the cloth roll.
		int nRanks = Mathf.Min(nMax + 1, indexs.Count) - nMin;
		var result = ItemStates.Instance.RandomBox(indexs.GetRange(nMin, nRanks).ToArray(), Percents.GetRange(nMin, nRanks).ToArray());
		// The rank picks the weapon list. A value with no case leaves -1.
		switch (result)
		{
			case (int)EItemRank.COMMON:
				nResultCode = ItemStates.Instance.RandomBox(ItemList.CommonWeaponList);
				break;
			case (int)EItemRank.UNCOMMON:
				nResultCode = ItemStates.Instance.RandomBox(ItemList.UnCommonWeaponList);
				break;
			case (int)EItemRank.REAR:
				nResultCode = ItemStates.Instance.RandomBox(ItemList.RearWeaponList);
				break;
			case (int)EItemRank.UNIQUE:
				nResultCode = ItemStates.Instance.RandomBox(ItemList.UniqueWeaponList);
				break;
			case (int)EItemRank.LEGEND:
				nResultCode = ItemStates.Instance.RandomBox(ItemList.LegendWeaponList);
				break;
		}

		return nResultCode;
	}

    public void Ok()
    {
        // Undoes the full-screen Back that Show set up for the sentinel cost.
        if(nCost == 999999)
        {
            Back.SetActive(false);
            Back.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            Back.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            Back.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
            Back.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
        }

        // ResetUI leaves this popup object active; only the shop's gacha and effect canvases are
        // hidden below.
        ResetUI();

        effect_get.SetActive(false);
        bg_get.SetActive(false);

        for (int i = 0; i < outs.Length; i++)
        {
            outs[i].SetActive(true);
        }

        ShopPopup.instance.GachaCanvas_Main.SetActive(false);
        ShopPopup.instance.EffectCanvas_Main.SetActive(false);

        // Reopens the shop page that was open before the draw.
        ShopPopup.instance.OnBtnPage(ShopPopup.instance.nPage);
    }
}
