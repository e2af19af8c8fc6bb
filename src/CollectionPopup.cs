/*
 * Runs the lobby inventory screen. It lays out a four-column grid of cells and fills it from
 * ItemStates.liInven, filtered by tab and optionally sorted. It also handles the buttons for
 * selling, equipping, item upgrading, pet level-up, pet evolution and stat re-rolls. Most actions
 * read the grid cell held in cursor, change AppData or the inventory list, save, and then call
 * SelectPage or RefleshContent to redraw. Entries are addressed by nIdx, which RefleshInventoryIdx
 * keeps equal to list position after removals, remapping equipped indices and the per-index
 * upgrade bonus stored in ObscuredPrefs. Item upgrades roll before their animation and change the
 * inventory after it; pet evolution applies its result first and then animates.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static UserInventory.Inventory;

/// <summary>
/// Reached through the static instance field set in Awake; Show adds the lobby state and a reset to
/// the first tab on top of the base popup opening.
/// </summary>
public class CollectionPopup : Popup
{
    /// <summary>
    /// Assigned in Awake, so the last CollectionPopup to wake replaces any earlier one.
    /// </summary>
    public static CollectionPopup instance;

    /// <summary>
    /// Tab shown before the latest SelectPage call; HideItemUpgradePopup returns to it. Holds -1
    /// until the first SelectPage copies nCursor into it.
    /// </summary>
    public int nPrevCursor = -1;
    /// <summary>
    /// Current tab as mapped in SelectPage: 0 all items, 1 weapons, 2 clothes, 3 pets, 4 other
    /// items.
    /// </summary>
    public int nCursor;
    /// <summary>
    /// 0 while the normal or sort bottom bar is in use, 1 once sell mode has been entered.
    /// </summary>
    public int nSellOrSort;
    /// <summary>
    /// Set by RefleshDetail: 1 when the shown item is the exact equipped entry, with the same
    /// product code and inventory index, otherwise 0. OnBtnEqOrUnEqInDetail picks equip or unequip
    /// from it.
    /// </summary>
    public int nEqOrUnEq;

    /// <summary>
    /// Stone cost of one pet step-up, indexed [pet level - 1, current step]. A level 1 pet at step
    /// 3 reads row 0, column 3 and pays 3; a level 2 pet at step 3 reads row 1, column 3 and pays
    /// 12.
    /// </summary>
    public int[,] nLevelupStoneCosts =
    {
        { 0,  1,  2,  3,  4,  5,  6,  7,  8,  9 },
        { 0, 10, 11, 12, 13, 14, 15, 16, 17, 18 },
        { 0, 19, 20, 21, 22, 23, 24, 25, 26, 27 }
    };
    /// <summary>
    /// Stones needed to evolve, indexed by the pet's current level. Evolution accepts only levels 1
    /// and 2, so a level 1 pet pays 50 and a level 2 pet pays 100.
    /// </summary>
    public int[] nRevolutionStoneCosts = { 0, 50, 100 };
    /// <summary>
    /// Evolution success chance by current level, compared against Random.value in Evolution. Level
    /// 1 succeeds half the time, level 2 one time in ten.
    /// </summary>
    public float[] fRevolutionPercents = { 1.0f, 0.5f, 0.1f };
    /// <summary>
    /// Tab button sprites: SelectPage gives index 0 to the selected tab in Taps and index 1 to
    /// every other tab.
    /// </summary>
    public Sprite[] sprButton;
    public GameObject[] Taps;
    /// <summary>
    /// Grid cell GameObject the user last picked. The detail, equip, sell, upgrade and pet handlers
    /// read its CollectionContent. OnBtnEquip, OnBtnPetLevelUp and the evolution methods read it
    /// directly, so a selection must exist before they run.
    /// </summary>
    public GameObject cursor;
    /// <summary>
    /// Grid cell of the item being upgraded; set by ShowItemUpgradePopup and cleared by
    /// HideItemUpgradePopup.
    /// </summary>
    public GameObject cursor_UpgradeOri;
    /// <summary>
    /// Grid cell chosen as upgrade material. OnBtnItemUpgrade needs it set, and UpgradeSave clears
    /// it after consuming the material.
    /// </summary>
    public GameObject cursor_add;
    /// <summary>
    /// Equipped-item markers; RefleshContent re-parents each one onto the grid cell of the matching
    /// equipped entry.
    /// </summary>
    public GameObject cursor_equip_weapon;
    public GameObject cursor_equip_cloth;
    public GameObject cursor_equip_pet;
    /// <summary>
    /// Grid cells marked for selling. Each has a child named select that is switched off when the
    /// cell leaves the selection, and their prices are summed by RefleshGoldFromSelected.
    /// </summary>
    public List<GameObject> liCurrent_selected = new List<GameObject>();
    /// <summary>
    /// Inventory entry being upgraded. RefleshInventoryIdx re-points it to the list entry carrying
    /// its nIdx when indexes shift after a removal.
    /// </summary>
    public InventoryCell cell_UpgradeOri;
    /// <summary>
    /// Inventory entry used as upgrade material; the confirm step in OnBtnItemUpgrade requires the
    /// same rarity level as cell_UpgradeOri.
    /// </summary>
    public InventoryCell cell_add;
    /// <summary>
    /// Icon backdrop tint for the detail panel, indexed by ItemData.nLevel 0 to 4; every tint uses
    /// the same alpha of 36.
    /// </summary>
    Color[] colIconBG_Level =
    {
        new Color32(255, 255, 255,  36),    //common
        new Color32(113, 255, 125,  36),    //unCommon
        new Color32(104, 183, 255,  36),    //rear
        new Color32(255, 240,  34,  36),    //unique
        new Color32(255,  34,  34,  36),    //legend
    };

    /// <summary>
    /// Templates cloned to build the grid: one line object per row of four, and one cell per
    /// inventory slot.
    /// </summary>
    public GameObject ori_invencell;
    public GameObject ori_invenline;
    /// <summary>
    /// Scroll content that holds the cells and the lines container. RefleshContent and ProcAddInven
    /// both address cell k as child k + 1, so the first child is never treated as a cell.
    /// </summary>
    public GameObject Contents;
    public GameObject btnSort;
    public GameObject btnSell;
    public GameObject btm_sell;
    public GameObject btm_sort;
    public GameObject invenuppanel;
    public GameObject detailpanel;
    public GameObject evolutionpanel;
    public GameObject itemupgradepopup;
    public GameObject EvolutionEffect;
    public GameObject Alram;
    public Sprite sprBasicWeaponSlot;
    public Sprite sprBasicClothSlot;
    public Sprite sprBasicPetSlot;
    /// <summary>
    /// Four result images in two pairs. The pair is chosen by language in EvolutionUIAnim, and
    /// within a pair the first image is for failure and the second for success.
    /// </summary>
    public Sprite[] sprEvolutionPopupButton;
    public Sprite[] sprEvolutionResult;
    /// <summary>
    /// Gauge segment sprites: index 1 for segments below an addon step count, index 0 for the rest.
    /// </summary>
    public Sprite[] sprGage;
    public Text txtNick;
    public Text txtCoin;
    public Text txtRuby;
    public Text txtAP;
    public Text txtCP;
    public Text txtHP;
    public Text txtSellPrice;
    public Text txtCapacity;
    /// <summary>
    /// Character preview; Show sets it to 400 units high and 400 × camera aspect wide.
    /// </summary>
    public RawImage rimgViewer;
    public GameObject CurrentWeaponSlot;
    public GameObject CurrentClothSlot;
    public GameObject CurrentPetSlot;
    public GameObject here_post;
    public GameObject new_post;

    /// <summary>
    /// Sort direction flags. Each sort button flips its own flag before sorting, and a value of 1
    /// means descending.
    /// </summary>
    private int nAsc_level;
    private int nAsc_get;
    private int nAsc_name;
    /// <summary>
    /// True between ShowItemUpgradePopup and HideItemUpgradePopup. While set, RefleshContent moves
    /// cursor onto whichever cell holds cell_UpgradeOri.
    /// </summary>
    public bool bUpgradeMode;
    /// <summary>
    /// Busy flags, true while the upgrade, pet level-up and evolution animations run. They are
    /// cleared by UpgradeAfter, ProcLevSpark and AfterEvolution respectively.
    /// </summary>
    public bool bItemUpgradeProc;
    public bool bPetUpgradeProc;
    public bool bPetEvolutionProc;

    /// <summary>
    /// Equipped entries captured just before an inventory removal. After renumbering,
    /// RefleshInventoryIdx copies their new nIdx back into AppData.
    /// </summary>
    private InventoryCell prev_w_cell;
    private InventoryCell prev_c_cell;
    private InventoryCell prev_p_cell;
    /// <summary>
    /// Equipped entries found in the last list passed to RefleshContent, or null when absent. Used
    /// to decide whether the equipped markers must be hidden.
    /// </summary>
    private InventoryCell equip_weapon;
    private InventoryCell equip_cloth;
    private InventoryCell equip_pet;

    /// <summary>
    /// Items of the current tab, rebuilt by SelectPage; the sorts and the upgrade candidate filter
    /// read from it. liCurrent_sort holds the order produced by the last sort.
    /// </summary>
    public List<InventoryCell> liCurrent_type = new List<InventoryCell>();
    public List<InventoryCell> liCurrent_sort = new List<InventoryCell>();

    /// <summary>
    /// Handle to the running CheckPlayer loop, kept so OnEnable can stop an earlier run before
    /// starting a new one.
    /// </summary>
    private Coroutine procCheckPlayer;

    /// <summary>
    /// Sets the static instance and runs Init, then builds the grid on first use. It also hides
    /// every sub-panel, resets the evolution popup visuals and shows empty equipment slots until
    /// CheckPlayer fills them.
    /// </summary>
    void Awake()
    {
        instance = this;
        Init();
        // The grid is built only when no line objects exist yet, so its cells are created once per
        // popup.
        if (Contents.transform.Find("lines").childCount == 0)
        {
            // Layout for a capacity of 20: 5 lines and a content height of 29.375 × 20 = 587.5,
            // i.e. 117.5 per row of four. Line y starts at 293.75 - 103 = 190.75 and steps by
            // 113.5. Cell y starts at 193.75 and steps by 113, with cell x at -168.8, -55.8, 57.2
            // and 170.2. Integer division drops a remainder, so a capacity of 22 still gives 5
            // lines and 20 cells.
            int nLineCount = (int)AppData.nInventoryCapacity / 4;
            float fSizeWidth = 29.375f * (int)AppData.nInventoryCapacity;
            float fAnchorStartX = fSizeWidth / 2.0f - 100.0f - 3.0f;
            float fAnchorStartY = -168.8f;
            float fAnchorStartX2 = fSizeWidth / 2.0f - 100.0f;
            float fSpareBetweenLinesY = 113.5f;
            float fSpareBetweenX = 113.0f;
            float fSpareBetweenY = 113.0f;
            // The computed size goes into the vertical component of sizeDelta, so it sets the
            // scrollable content height.
            Contents.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, fSizeWidth);
            for (int y = 0; y < nLineCount; y++)
            {
                Instantiate(ori_invenline, Contents.transform.Find("lines")).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, fAnchorStartX - fSpareBetweenLinesY * ((float)y));
                for (int x = 0; x < 4; x++)
                {
                    // fAnchorStartY supplies the x start of each row, and fAnchorStartX2 supplies
                    // the y start.
                    Instantiate(ori_invencell, Contents.transform).GetComponent<RectTransform>().anchoredPosition = new Vector2(fAnchorStartY + fSpareBetweenX * ((float)x), fAnchorStartX2 - fSpareBetweenY * ((float)y));
                }
            }
        }
        btnSort.SetActive(false);
        btm_sort.SetActive(true);
        btm_sell.SetActive(false);
        invenuppanel.SetActive(false);
        detailpanel.SetActive(false);
        evolutionpanel.SetActive(false);
        itemupgradepopup.SetActive(false);
        cursor_equip_weapon.SetActive(false);
        cursor_equip_cloth.SetActive(false);
        cursor_equip_pet.SetActive(false);

        GameObject vPetIcon, vEvoReuslt, vEvoFail;
        GameObject vBaforeIcon = evolutionpanel.transform.Find("PetEvolutionPopup").gameObject.transform.Find("Before").Find("icon").gameObject;
        GameObject vBackGround = evolutionpanel.transform.Find("black").gameObject;
        vPetIcon = vBackGround.transform.Find("EvolutionResult").gameObject;
        vEvoFail = vBackGround.transform.Find("txtFail").gameObject;

        // Puts the evolution popup's before icon back at its resting position and full opacity,
        // because EvolutionUIAnim leaves it moved and faded.
        vBaforeIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 16);
        vBaforeIcon.GetComponent<Image>().color = Color.white;
        vBackGround.SetActive(false);
        vPetIcon.SetActive(false);
        vEvoFail.SetActive(false);
        EvolutionEffect.SetActive(false);
        Alram.SetActive(false);

        // Each slot starts empty: item -1, no name, the default slot sprite and no inventory
        // entry.
        CurrentWeaponSlot.GetComponent<CurrentEquipContent>().Init((int)CurrentEquipContent.eSlotType.Weapon, -1, "", sprBasicWeaponSlot, null);
        CurrentClothSlot.GetComponent<CurrentEquipContent>().Init((int)CurrentEquipContent.eSlotType.Cloth, -1, "", sprBasicClothSlot, null);
        CurrentPetSlot.GetComponent<CurrentEquipContent>().Init((int)CurrentEquipContent.eSlotType.Pet, -1, "", sprBasicPetSlot, null);
    }

    public override void Show()
    {
        // Marks the lobby as being in the collection screen; the popup always reopens on the
        // all-items tab.
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Collection;
        Alram.SetActive(false);
        SelectPage(0);
        // Keeps the viewer 400 high and matches its width to the screen shape, e.g. about 711.1
        // wide at a 16:9 aspect.
        rimgViewer.GetComponent<RectTransform>().sizeDelta = new Vector2(400.0f * Camera.main.aspect, 400.0f);
        base.Show();
        GetComponent<CustomSoundSource>().Play(0);
        // The localized tip is a format string, and the maximum upgrade count is inserted into it.
        itemupgradepopup.transform.Find("MaxUpgradeTip").GetComponent<Text>().text = 
            string.Format(LocalizedDiscription.GetDiscript("disc_MaxUpgrade_Tip"), AppData.nMaxItemUpgradeCount);
    }

    private void OnEnable()
    {
        // Restarts CheckPlayer on every enable. Stopping the old handle first keeps exactly one
        // loop running.
        if (procCheckPlayer != null)
        {
            StopCoroutine(procCheckPlayer);
            procCheckPlayer = null;
        }
        if (procCheckPlayer == null)
        {
            procCheckPlayer = StartCoroutine(CheckPlayer());
        }
    }

    /// <summary>
    /// Refreshes the header texts and the three equipped-slot widgets every frame while the popup
    /// is active. The header is written before the wait, so it updates even while
    /// ShopPopup.instance is still null. Stats and slots update only once ShopPopup.instance
    /// exists.
    /// </summary>
    IEnumerator CheckPlayer()
    {
        while (true)
        {
            txtNick.text = string.Format("{0}", AppData.strNickName);
            txtCoin.text = string.Format("{0}", AppData.nCoin);
            txtRuby.text = string.Format("{0}", AppData.nRuby);
            // The here_post marker mirrors whether new_post is visible in the hierarchy.
            here_post.SetActive(new_post.activeInHierarchy);
            yield return new WaitUntil(() => (ShopPopup.instance != null));
            GetPlayerStatus();
            // A weapon or cloth slot shows an item only when the equipped code differs from the
            // default ID and an inventory index is set. That index reads the entry from
            // ItemStates.liInven. Pets use -1 as their empty code.
            if (AppData.nWeapon != ItemData.nWeaponID && AppData.nWeapon_Idx != -1)
            {
                CurrentWeaponSlot.GetComponent<CurrentEquipContent>().Init((int)CurrentEquipContent.eSlotType.Weapon, AppData.nWeapon, AppData.GetItemData(AppData.nWeapon).strName, sprBasicWeaponSlot, ItemStates.liInven[AppData.nWeapon_Idx]);
            }
            else
            {
                CurrentWeaponSlot.GetComponent<CurrentEquipContent>().Init((int)CurrentEquipContent.eSlotType.Weapon, -1, "", sprBasicWeaponSlot, null);
            }
            if (AppData.nCloth != ItemData.nClothID && AppData.nCloth_Idx != -1)
            {
                CurrentClothSlot.GetComponent<CurrentEquipContent>().Init((int)CurrentEquipContent.eSlotType.Cloth, AppData.nCloth, AppData.GetItemData(AppData.nCloth).strName, sprBasicClothSlot, ItemStates.liInven[AppData.nCloth_Idx]);
            }
            else
            {
                CurrentClothSlot.GetComponent<CurrentEquipContent>().Init((int)CurrentEquipContent.eSlotType.Weapon, -1, "", sprBasicClothSlot, null);
            }
            if (AppData.nPet != -1 && AppData.nPet_Idx != -1)
            {
                CurrentPetSlot.GetComponent<CurrentEquipContent>().Init((int)CurrentEquipContent.eSlotType.Pet, AppData.nPet, AppData.GetItemData(AppData.nPet).strName, sprBasicPetSlot, ItemStates.liInven[AppData.nPet_Idx]);
            }
            else
            {
                CurrentPetSlot.GetComponent<CurrentEquipContent>().Init((int)CurrentEquipContent.eSlotType.Weapon, -1, "", sprBasicPetSlot, null);
            }
            // Yields one frame per pass, so the refresh runs once per frame.
            yield return null;
        }
    }

    public void GetPlayerStatus()
    {
        float fAP = (float)AppData.fDefaultPlayerAtt;
        float fCP = (float)AppData.fDefaultPlayerCritical;
        float fHP = (float)AppData.fDefaultPlayerHP;
        object[] objStatus = AppData.GetPlayerStatus();
        fAP = (float)System.Convert.ToDouble(objStatus[0]);
        fCP = (float)System.Convert.ToDouble(objStatus[1]);
        fHP = (float)System.Convert.ToDouble(objStatus[2]);

        txtAP.text = string.Format("{0} : <color=#00ff5a>{1:0.0}</color>", LocalizedDiscription.GetDiscript("disc_Attack"), fAP);
        txtCP.text = string.Format("{0} : <color=#00ff5a>{1:0.0}%</color>", LocalizedDiscription.GetDiscript("disc_Critical"), fCP);
        txtHP.text = string.Format("{0} : <color=#00ff5a>{1:0}</color>", LocalizedDiscription.GetDiscript("disc_HP"), fHP);
    }

    /// <summary>
    /// Switches tab while remembering the previous one, and rebuilds liCurrent_type from the whole
    /// inventory or a type filter. It then redraws the grid unsorted and returns the bottom bar to
    /// its normal, non-selling layout.
    /// </summary>
    public void SelectPage(int _idx)
    {
        nPrevCursor = nCursor;
        nCursor = _idx;
        for (int i = 0; i < Taps.Length; i++)
        {
            Taps[i].GetComponent<Button>().image.overrideSprite = sprButton[i == nCursor ? 0 : 1];
        }
        // Clearing liCurrent_sort drops any sort chosen on the previous tab.
        liCurrent_type.Clear();
        liCurrent_sort.Clear();
        List<InventoryCell> vData = null;
        if (nCursor == 0)
        {
            // Tab 0 reads the live inventory list, but its entries are copied into liCurrent_type
            // below, so later sorts never reorder ItemStates.liInven itself.
            vData = ItemStates.liInven;
        }
        else if (nCursor == 1)
        {
            vData = ViewItems(ItemData.ItemType.Item_Weapon);
        }
        else if (nCursor == 2)
        {
            vData = ViewItems(ItemData.ItemType.Item_Cloth);
        }
        else if (nCursor == 3)
        {
            vData = ViewItems(ItemData.ItemType.Item_Pet);
        }
        else if (nCursor == 4)   /*etc*/
        {
            vData = ViewItems(ItemData.ItemType.Item_Etc);
        }
        for (int i = 0; i < vData.Count; i++)
        {
            liCurrent_type.Add(vData[i]);
        }
        // Selections in liCurrent_selected survive a tab change; SellSelected and CancelSelect are
        // the methods that empty it.
        RefleshContent(liCurrent_type);
        nSellOrSort = 0;
        btnSort.SetActive(false);
        btm_sort.SetActive(true);
        btm_sell.SetActive(false);
    }

    public void OnBtnClose()
    {
        // Closes the upgrade popup first so its hidden chrome is restored and its state cleared.
        // Only then does the popup close and the lobby return to its main state.
        HideItemUpgradePopup(true);
        Close();
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
    }

    public void OnBtnSortMode()
    {
        // Toggles the sort menu button; both branches leave the popup out of sell mode with the
        // sort bar shown.
        if (!btnSort.activeInHierarchy)
        {
            nSellOrSort = 0;
            btnSort.SetActive(true);
            btm_sort.SetActive(true);
            btm_sell.SetActive(false);
        }
        else
        {
            nSellOrSort = 0;
            btnSort.SetActive(false);
            btm_sort.SetActive(true);
            btm_sell.SetActive(false);
        }
    }

    public void OnBtnSellMode()
    {
        // Ignored while the upgrade popup is open. The first press switches to the sell bar; a
        // press while the sell bar is already visible asks to sell the selection.
        if (itemupgradepopup.activeSelf)
        {
            return;
        }
        if (!btm_sell.activeInHierarchy)
        {
            nSellOrSort = 1;
            btnSort.SetActive(false);
            btnSell.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_Sell");// "판매";
            btm_sort.SetActive(false);
            btm_sell.SetActive(true);
        }
        else
        {
            nSellOrSort = 1;
            SellSelected();
        }
    }

    /// <summary>
    /// Fills the detail panel for the cursor's item: weapon and cloth items use ItemDetailPopup,
    /// pets use PetDetailPopup. Both panels are hidden first, so only the matching one stays
    /// visible. The entry is read at the cell's nIdx, which relies on RefleshInventoryIdx keeping
    /// nIdx equal to list position. The method also sets nEqOrUnEq for the equip button.
    /// </summary>
    public void RefleshDetail()
    {
        if (cursor != null)
        {
            GameObject goTarget = null;
            GameObject goItemDetailBG_Set = detailpanel.transform.Find("ItemDetailPopup").gameObject;
            GameObject goPetDetailBG_Set = detailpanel.transform.Find("PetDetailPopup").gameObject;
            CollectionContent cur_cell = cursor.GetComponent<CollectionContent>();
            InventoryCell the = cur_cell.Cell;
            ItemData data = AppData.GetItemData(cur_cell.nCode);
            var item = ItemStates.liInven[the.nIdx];
            goItemDetailBG_Set.SetActive(false);
            goPetDetailBG_Set.SetActive(false);
            if (data != null)
            {
                if (data.eType == ItemData.ItemType.Item_Weapon || data.eType == ItemData.ItemType.Item_Cloth)
                {
                    goTarget = goItemDetailBG_Set;
                }
            }
            if (data != null)
            {
                if (data.eType == ItemData.ItemType.Item_Pet)
                {
                    goTarget = goPetDetailBG_Set;
                }
            }
            goTarget.SetActive(true);
            // Rarity names, indexed by ItemData.nLevel 0 to 4 in the same order as
            // colIconBG_Level.
            string[] sLevel =
            {
                LocalizedDiscription.GetDiscript("disc_Common"),
                LocalizedDiscription.GetDiscript("disc_UnCommon"),
                LocalizedDiscription.GetDiscript("disc_Rear"),
                LocalizedDiscription.GetDiscript("disc_Unique"),
                LocalizedDiscription.GetDiscript("disc_Legend"),
            };
            GameObject goIconBG = goTarget.transform.Find("icon_bg").gameObject;
            GameObject goDetailImage = goIconBG.transform.Find("icon").gameObject;
            GameObject goDetailOptionBG = goTarget.transform.Find("info_bg").gameObject;
            GameObject goEquipButton = goTarget.transform.Find("equip").gameObject;
            GameObject goDetailTitle = goTarget.transform.Find("title").gameObject;
            // Icons are looked up in ShopPopup's list by the sprite name icon_ followed by
            // strName. List.Find returns null when nothing matches, which clears the override.
            goDetailImage.GetComponent<Image>().overrideSprite = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", data.strName)));
            //물품・의상제련
            if (data != null)
            {
                if (data.eType == ItemData.ItemType.Item_Weapon || data.eType == ItemData.ItemType.Item_Cloth)
                {
                    GameObject goDetailLevel = goIconBG.transform.Find("Text").gameObject;
                    GameObject goDetailItemKind = goIconBG.transform.Find("itemlev").gameObject;
                    GameObject goDetailOptionBG_Item = goDetailOptionBG.transform.Find("item").gameObject;
                    goDetailOptionBG_Item.SetActive(true);
                    // Per-rarity numbers shown on the re-roll button. They equal the ruby costs
                    // that ResetWeaponCritical charges, e.g. rarity 2 shows and costs 15.
                    int[] nCriticalPercent = {4, 9, 15, 22, 30}; 
                    // Title reads a plus sign, the upgrade count and the localized item name.
                    goDetailLevel.GetComponent<Text>().text = string.Format("+{0} {1}", item.Upgrade, LocalizedDiscription.GetDiscript(string.Format("disc_{0}", data.strName)));
                    goDetailItemKind.GetComponent<Text>().text = string.Format("{0}", sLevel[data.nLevel]);
                    GameObject goDetailText_Status = goDetailOptionBG_Item.transform.Find("status").gameObject;
                    GameObject ReCritical = goDetailOptionBG_Item.transform.Find("recri").gameObject;
                    goIconBG.GetComponent<Image>().color = colIconBG_Level[data.nLevel];
                    goDetailTitle.GetComponent<Text>().text = LocalizedDiscription.GetDiscript("disc_ItemDetail_Title");// "물품세부";
                    nEqOrUnEq = 0;
                    goDetailText_Status.GetComponent<Text>().text = "";
                    if (data.eType == ItemData.ItemType.Item_Weapon)
                    {
                        ReCritical.SetActive(true);
                        ReCritical.transform.Find("Image").Find("Text").gameObject.GetComponent<Text>().text = string.Format("{0:0}", nCriticalPercent[data.nLevel]);
                        // The attack line shows base attack plus the bonus from
                        // AppData.GetWeaponUpgradeAttack for this rarity and upgrade count. The
                        // critical line shows the entry's rolled value next to the minimum and
                        // maximum for the rarity.
                        goDetailText_Status.GetComponent<Text>().text += string.Format("{0} : {1:0.0} (+{2:0.0})\n", LocalizedDiscription.GetDiscript("disc_Attack"), data.fAttack, AppData.GetWeaponUpgradeAttack((int)data.nLevel, item.Upgrade));
                        goDetailText_Status.GetComponent<Text>().text += string.Format("{0} : {1:0.0}% \n<color=#ffffff99>({2:0.0}% ~ {3:0.0}%)</color>",
                            LocalizedDiscription.GetDiscript("disc_Critical"),
                            item.Critical,
                            AppData.GetWeaponMinCritical((int)data.nLevel),
                            AppData.GetWeaponMaxCritical((int)data.nLevel));
                        // Marked equipped only when both the product code and the inventory index
                        // match, so a second copy of the same weapon still shows Equip.
                        if (data.nProductID == AppData.nWeapon && item.nIdx == AppData.nWeapon_Idx)
                        {
                            nEqOrUnEq = 1;
                        }
                    }
                    if (data.eType == ItemData.ItemType.Item_Cloth)
                    {
                        ReCritical.SetActive(false);
                        // The cloth line shows base max HP plus the bonus for this rarity and
                        // upgrade count, with no decimals.
                        goDetailText_Status.GetComponent<Text>().text += string.Format("{0} : {1:0} (+{2:0})\n",
                            LocalizedDiscription.GetDiscript("disc_HP"),
                            data.fMaxHP,
                            AppData.GetClothUpgardeHP((int)data.nLevel, item.Upgrade));
                        if ((int)data.nProductID == AppData.nCloth && item.nIdx == AppData.nCloth_Idx)
                        {
                            nEqOrUnEq = 1;
                        }
                    }

                    goEquipButton.GetComponentInChildren<Text>(true).text = nEqOrUnEq == 0 ? 
                        LocalizedDiscription.GetDiscript("disc_Equip") :
                        LocalizedDiscription.GetDiscript("disc_UnEquip");
                }
            }

            //애완동물 성장
            if (data != null)
            {
                if (data.eType == ItemData.ItemType.Item_Pet)
                { 
                    GameObject goDetailOptionBG_Pet = goDetailOptionBG.transform.Find("pet").gameObject;
                    goDetailOptionBG_Pet.SetActive(true);
                    GameObject goDetailText_Status = goDetailOptionBG_Pet.transform.Find("status").gameObject;

                    GameObject goPetModeBG_Grow = goTarget.transform.Find("petmode").gameObject;
                    if (data.eType == ItemData.ItemType.Item_Pet)
                    {
                        goDetailTitle.GetComponent<Text>().text = LocalizedDiscription.GetDiscript("disc_PetDetail_Title");
                        nEqOrUnEq = 0;
                        // Same exact-entry test as for weapons, against the equipped pet code and
                        // index.
                        if (data.nProductID == AppData.nPet && item.nIdx == AppData.nPet_Idx)
                        {
                            nEqOrUnEq = 1;
                        }
                        string strName = data.strName;
                        GameObject goLvFlaskTxt = goPetModeBG_Grow.transform.Find("step").gameObject;
                        GameObject goPetName     = goPetModeBG_Grow.transform.Find("what").gameObject;
                        // Pet progress is stored per pet name in AppData.liPets rather than per
                        // inventory entry, so copies of the same pet share level, step and addon
                        // steps.
                        PetDB.PetDatas.PetData petdata = AppData.liPets[strName];
                        string sPetName = LocalizedDiscription.GetDiscript(string.Format("disc_{0}", data.strName));
                        GameObject goTextLv  = goDetailImage.transform.Find("lv").gameObject;
                        GameObject goTextStep= goDetailImage.transform.Find("step").gameObject;
                        GameObject goHaveStone = goIconBG.transform.Find("have").gameObject;
                        GameObject goAttGage = goDetailOptionBG_Pet.transform.Find("att").gameObject;
                        GameObject goASpdGage= goDetailOptionBG_Pet.transform.Find("aspd").gameObject;
                        GameObject goCDownGage = goDetailOptionBG_Pet.transform.Find("cooldown").gameObject;
                        // The flask text shows petdata.nLevel. The name line shows petdata.nStep
                        // as two digits, so step 7 prints 07.
                        goLvFlaskTxt.GetComponent<Text>().text = string.Format("[{0}]", string.Format(LocalizedDiscription.GetDiscript("disc_Level"), petdata.nLevel));
                        goPetName.GetComponent<Text>().text = string.Format("{0} 等级{1:00}", sPetName, petdata.nStep);
                        // The attack ratio is the base ratio raised by the addon percentage: a
                        // base of 0.5 with an add ratio of 0.2 gives 50 + 10 = 60.0%. The attack
                        // interval subtracts the speed addon from 2.5 seconds.
                        goDetailText_Status.GetComponent<Text>().text =
                            string.Format("{0} : {1} <color=#F6B700FF>{2:0.0}%</color>" +
                                          " (攻击间隔<color=#F6B700FF>{3}</color>秒)\n",
                                          LocalizedDiscription.GetDiscript("disc_Pet_BaseAttack"),
                                          LocalizedDiscription.GetDiscript("disc_SkillRatio"),
                                          petdata.fNormalRatio * 100.0f + ((petdata.fNormalRatio * 100.0f) * AppData.GetPetAddAttackRatio(strName)),
                                          2.5f - AppData.GetPetAddNormalAttackRatio(strName));
                        goTextLv.GetComponent<Text>().text = string.Format("等级{0}", petdata.nStep);
                        goHaveStone.GetComponent<Text>().text = string.Format("{0:0}", AppData.nRevolutionStone.GetDecrypted());
                        // Three level pips under the icon; the first nLevel are shown, so a level
                        // 2 pet shows two.
                        for (int idx = 0; idx < 3; idx++)
                        {
                            goTextStep.transform.GetChild(idx).gameObject.SetActive(idx < petdata.nLevel);
                        }
                        // Each addon gauge has ten segments. Segments below the addon step use
                        // sprGage[1], so a step of 4 fills four of them.
                        for (int i = 0; i < 10; i++)
                        {
                            goAttGage.transform.GetChild(i).gameObject.GetComponent<Image>().overrideSprite = i < petdata.nAddAttackStep ? sprGage[1] : sprGage[0];
                            goASpdGage.transform.GetChild(i).gameObject.GetComponent<Image>().overrideSprite = i < petdata.nAddNormalRatioStep ? sprGage[1] : sprGage[0];
                            goCDownGage.transform.GetChild(i).gameObject.GetComponent<Image>().overrideSprite = i < petdata.nAddCooldownStep ? sprGage[1] : sprGage[0];
                        }
                        // Pets of any type other than 1 describe their skill with the skill ratio
                        // as a percentage; type 1 pets pass their level into the description. The
                        // cooldown shown is the sum of the flat and percent cooldown values.
                        if (petdata.nType != 1)
                        {
                            string sSkillUnit = !String.IsNullOrEmpty(petdata.strSkillDst) ? string.Format(LocalizedDiscription.GetDiscript(petdata.strSkillDst), AppData.GetPetSkillRatio(strName) * 100.0f) : "";
                            string sSkillName = !String.IsNullOrEmpty(petdata.strSkill) ? LocalizedDiscription.GetDiscript(petdata.strSkill) : "";
                            goDetailText_Status.GetComponent<Text>().text += string.Format("{0} : {1} {2} ({3} <color=#F6B700FF>{4:0.0}</color>{5})",
                                LocalizedDiscription.GetDiscript("disc_SkillPopupButton"),
                                sSkillName,
                                sSkillUnit,
                                LocalizedDiscription.GetDiscript("disc_CoolTime"),
                                AppData.GetPetSkillCooltime(strName, isPercent: false) + AppData.GetPetSkillCooltime(strName, isPercent: true),
                                LocalizedDiscription.GetDiscript("disc_Timer_Second"));
                        }
                        else
                        {
                            string sSkillUnit = !String.IsNullOrEmpty(petdata.strSkillDst) ? string.Format(LocalizedDiscription.GetDiscript(petdata.strSkillDst), petdata.nLevel) : "";
                            string sSkillName = !String.IsNullOrEmpty(petdata.strSkill) ? LocalizedDiscription.GetDiscript(petdata.strSkill) : "";
                            goDetailText_Status.GetComponent<Text>().text += string.Format("{0} : {1} {2} ({3} <color=#F6B700FF>{4:0.0}</color>{5})",
                                LocalizedDiscription.GetDiscript("disc_SkillPopupButton"),
                                sSkillName,
                                sSkillUnit,
                                LocalizedDiscription.GetDiscript("disc_CoolTime"),
                                AppData.GetPetSkillCooltime(strName, false) + AppData.GetPetSkillCooltime(strName, true),
                                LocalizedDiscription.GetDiscript("disc_Timer_Second"));
                        }

                        GameObject goButtonEvolutionBG = goPetModeBG_Grow.transform.Find("up").gameObject;
                        GameObject goButtonRevolutionBG = goPetModeBG_Grow.transform.Find("evolution").gameObject;
                        // Below step 10 the level-up button shows the next step's cost, e.g. 3
                        // stones for a level 1 pet at step 3. At step 10 the evolution button
                        // appears instead: it shows the cost for levels 1 and 2 and the Full label
                        // at level 3.
                        if (petdata.nStep < 10)
                        {
                            goButtonEvolutionBG.SetActive(true);
                            goButtonRevolutionBG.SetActive(false);
                            GameObject goButton_Evolution = goButtonEvolutionBG.transform.Find("need").gameObject;
                            goButton_Evolution.GetComponent<Text>().text = string.Format("{0}", nLevelupStoneCosts[petdata.nLevel-1, petdata.nStep]);
                        }
                        else
                        {
                            goButtonEvolutionBG.SetActive(false);
                            goButtonRevolutionBG.SetActive(true);
                            if (1 <= petdata.nLevel && petdata.nLevel < 3)
                            {
                                goButtonRevolutionBG.transform.Find("Text").gameObject.SetActive(true);
                                goButtonRevolutionBG.transform.Find("stone").gameObject.SetActive(true);
                                goButtonRevolutionBG.transform.Find("need").gameObject.SetActive(true);
                                goButtonRevolutionBG.transform.Find("Full").gameObject.SetActive(false);
                                GameObject goButton_Revolution = goButtonRevolutionBG.transform.Find("need").gameObject;
                                goButton_Revolution.GetComponent<Text>().text = string.Format("{0}", nRevolutionStoneCosts[petdata.nLevel]);
                            }
                            else
                            {
                                goButtonRevolutionBG.transform.Find("Text").gameObject.SetActive(false);
                                goButtonRevolutionBG.transform.Find("stone").gameObject.SetActive(false);
                                goButtonRevolutionBG.transform.Find("need").gameObject.SetActive(false);
                                goButtonRevolutionBG.transform.Find("Full").gameObject.SetActive(true);
                            }
                        }
                        // The evolution button is clickable only at step 10 and below level 3.
                        goButtonRevolutionBG.GetComponent<Button>().interactable = (petdata.nStep >= 10 && petdata.nLevel < 3);
                        goEquipButton.GetComponentInChildren<Text>(true).text = nEqOrUnEq == 0 ? LocalizedDiscription.GetDiscript("disc_Equip") : LocalizedDiscription.GetDiscript("disc_UnEquip");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sells one unit of the cursor item after confirmation. The callback adds the price,
    /// decrements nCount and unequips the entry if it is the equipped one. When the count reaches
    /// zero it removes the entry and renumbers the inventory. `after` then saves, resets the bottom
    /// bar, refreshes the gold text and redraws the current tab.
    /// </summary>
    public void SellInDetail()
    {
        if (cursor != null)
        {
            CollectionContent cur_cell = cursor.GetComponent<CollectionContent>();
            ItemData data = AppData.GetItemData(cur_cell.nCode);
            var item = ItemStates.liInven[cur_cell.Cell.nIdx];
            Action after = new Action(() =>
            {
                AppData.Save();
                nSellOrSort = 0;
                btnSort.SetActive(false);
                btm_sort.SetActive(true);
                btm_sell.SetActive(false);
                RefleshGoldFromSelected();
                SelectPage(nCursor);
            });
            // data and item are captured before the question is shown, so the confirmation acts on
            // the item that was selected when asked.
            MessagePopup.instance.ShowMsg(string.Format("{0} +{1}{2}", LocalizedDiscription.GetDiscript("disc_Sell_Ask"), data.nPrice, LocalizedDiscription.GetDiscript("disc_Coin"))/*판매하시겠습니까?*/, () =>
            {
                if (data != null && item != null)
                {
                    AppData.nCoin += (int)data.nPrice;
                    item.nCount -= 1;
                    // Unequip runs while cursor still points at the sold cell. Clearing cursor
                    // afterwards makes RefleshDetail skip its work until a new cell is picked.
                    OnBtnUnEquip();
                    cursor = null;
                    if (item.nCount <= 0)
                    {
                        // Equipped entries are captured before removal, and RefleshInventoryIdx
                        // later copies their new nIdx into AppData. Example: the weapon equipped
                        // at index 5 stays equipped when entry 2 is sold; its entry becomes index
                        // 4 and nWeapon_Idx becomes 4.
                        prev_w_cell = AppData.nWeapon_Idx != -1 ? ItemStates.liInven[AppData.nWeapon_Idx] : null;
                        prev_c_cell = AppData.nCloth_Idx != -1 ? ItemStates.liInven[AppData.nCloth_Idx] : null;
                        prev_p_cell = AppData.nPet_Idx != -1 ? ItemStates.liInven[AppData.nPet_Idx] : null;
                        ItemStates.liInven.Remove(item);
                        // The owned state for the item name is reset only when no entry with the
                        // same ID remains. RefleshContent fills only cells whose state is 1.
                        if (ItemStates.liInven.Find(c => c.nID == item.nID) == null)
                        {
                            AppData.SetItemState(data.strName, 0);
                        }
                        RefleshInventoryIdx();
                    }
                }
                after();
                CloseItemDetailPanel();
            }, null);
        }
    }

    /// <summary>
    /// Sells every cell in liCurrent_selected after one confirmation, or runs CancelSelect when the
    /// user declines. Each entry is handled like SellInDetail. RefleshInventoryIdx renumbers the
    /// same InventoryCell objects the grid cells hold, so later selections still find their entry
    /// at cur_cell.Cell.nIdx after earlier removals.
    /// </summary>
    public void SellSelected()
    {
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_SelectedSell_Ask")/*선택한 아이템들을 판매하시겠습니까?*/, () =>
        {
            for (int i = 0; i < liCurrent_selected.Count; i++)
            {
                GameObject selected = liCurrent_selected[i];

                if (selected != null)
                {
                    CollectionContent cur_cell = selected.GetComponent<CollectionContent>();
                    ItemData data = AppData.GetItemData(cur_cell.nCode);
                    var item = ItemStates.liInven[cur_cell.Cell.nIdx];
                    if (data != null && item != null)
                    {
                        AppData.nCoin += (int)data.nPrice;
                        item.nCount -= 1;
                        // When a sold entry is the equipped one, cursor is pointed at its cell so
                        // OnBtnUnEquip acts on that entry.
                        if (data.eType == ItemData.ItemType.Item_Weapon)
                        {
                            if (item.nID == AppData.nWeapon && item.nIdx == AppData.nWeapon_Idx)
                            {
                                cursor = selected;
                                OnBtnUnEquip();
                            }
                        }
                        else if (data.eType == ItemData.ItemType.Item_Cloth)
                        {
                            if (item.nID == AppData.nCloth && item.nIdx == AppData.nCloth_Idx)
                            {
                                cursor = selected;
                                OnBtnUnEquip();
                            }
                        }
                        else if (data.eType == ItemData.ItemType.Item_Pet)
                        {
                            if (item.nID == AppData.nPet && item.nIdx == AppData.nPet_Idx)
                            {
                                cursor = selected;
                                OnBtnUnEquip();
                            }
                        }
                        if (item.nCount <= 0)
                        {
                            prev_w_cell = AppData.nWeapon_Idx != -1 ? ItemStates.liInven[AppData.nWeapon_Idx] : null;
                            prev_c_cell = AppData.nCloth_Idx != -1 ? ItemStates.liInven[AppData.nCloth_Idx] : null;
                            prev_p_cell = AppData.nPet_Idx != -1 ? ItemStates.liInven[AppData.nPet_Idx] : null;
                            ItemStates.liInven.Remove(item);
                            if (ItemStates.liInven.Find(c => c.nID == item.nID) == null)
                            {
                                AppData.SetItemState(data.strName, 0);
                            }
                            RefleshInventoryIdx();
                        }
                    }
                    // Removes the highlight from each handled cell, sold out or not.
                    selected.transform.Find("select").gameObject.SetActive(false);
                }
            }
            // Returns the bottom bar to its normal layout and the sell button to its select-sell
            // label, while nSellOrSort stays 1.
            Action after = new Action(() =>
            {
                nSellOrSort = 1;
                btnSort.SetActive(false);
                btnSell.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_SelectSell");// "선택판매";
                btm_sort.SetActive(true);
                btm_sell.SetActive(false);
                AppData.Save();
                RefleshGoldFromSelected();
                SelectPage(nCursor);
            });
            // The selection and cursor are cleared and the inventory binary saved before `after`
            // runs, so RefleshGoldFromSelected prints a total of zero.
            cursor = null;
            liCurrent_selected.Clear();
            AppData.UserInventoryCtrl.SaveInventory_Bin();
            after();
        }, CancelSelect);
    }

    /// <summary>
    /// Sums nPrice over the selected cells and shows it as the sale total; null cells and unknown
    /// codes add nothing. Two items priced 100 and 250 show + 350.
    /// </summary>
    public void RefleshGoldFromSelected()
    {
        int sum = 0;
        for (int i = 0; i < liCurrent_selected.Count; i++)
        {
            GameObject selected = liCurrent_selected[i];
            if (selected != null)
            {
                ItemData data = AppData.GetItemData(selected.GetComponent<CollectionContent>().nCode);
                if (data != null)
                {
                    sum += (int)data.nPrice;
                }
            }
        }
        txtSellPrice.text = string.Format("+ {0}{1}", sum, LocalizedDiscription.GetDiscript("disc_Coin"));
    }

    /// <summary>
    /// Ignored during an upgrade. Unmarks every selected cell, empties the selection, resets the
    /// total to zero, leaves sell mode and restores the select-sell label.
    /// </summary>
    public void CancelSelect()
    {
        if (itemupgradepopup.activeSelf)
        {
            return;
        }
        for (int i = 0; i < liCurrent_selected.Count; i++)
        {
            liCurrent_selected[i].transform.Find("select").gameObject.SetActive(false);
        }
        liCurrent_selected.Clear();
        RefleshGoldFromSelected();
        nSellOrSort = 0;
        btnSort.SetActive(false);
        btm_sort.SetActive(true);
        btm_sell.SetActive(false);
        btnSell.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_SelectSell");
    }

    /// <summary>
    /// Each press flips nAsc_level before sorting, and the field starts at 0, so the first press
    /// sorts by rarity descending and the next ascending. Sorting always starts from
    /// liCurrent_type, the unsorted tab contents. LINQ ordering is stable, so items of equal level
    /// keep their tab order.
    /// </summary>
    public void OnBtnSort_Level()
    {
        if (itemupgradepopup.activeSelf)
        {
            return;
        }
        nAsc_level = (nAsc_level == 0) ? 1 : 0;
        if (liCurrent_type != null)
        {
            if (nAsc_level == 0)    // Asc
            {
                liCurrent_sort = GetSortByLevel_Ascending(liCurrent_type);
            }
            else
            {
                liCurrent_sort = GetSortByLevel_Descending(liCurrent_type);
            }
        }
        RefleshContent(liCurrent_sort);
        btnSort.SetActive(false);
    }

    /// <summary>
    /// Same toggle on acquisition date: the first press lists the newest first, the next the oldest
    /// first.
    /// </summary>
    public void OnBtnSort_Get()
    {
        if (itemupgradepopup.activeSelf)
        {
            return;
        }
        nAsc_get = (nAsc_get == 0) ? 1 : 0;
        if (liCurrent_type != null)
        {
            if (nAsc_get == 0)
            {
                liCurrent_sort = GetSortByGetDate_Ascending(liCurrent_type);
            }
            else
            {
                liCurrent_sort = GetSortByGetDate_Descending(liCurrent_type);
            }
        }
        RefleshContent(liCurrent_sort);
        btnSort.SetActive(false);
    }

    /// <summary>
    /// Same toggle on the internal strName, not the localized display name; the first press sorts Z
    /// to A.
    /// </summary>
    public void OnBtnSort_Name()
    {
        if (itemupgradepopup.activeSelf)
        {
            return;
        }
        nAsc_name = (nAsc_name == 0) ? 1 : 0;
        if (liCurrent_type != null)
        {
            if (nAsc_name == 0)    // Asc
            {
                liCurrent_sort = GetSortByName_Ascending(liCurrent_type);
            }
            else
            {
                liCurrent_sort = GetSortByName_Descending(liCurrent_type);
            }
        }
        RefleshContent(liCurrent_sort);
        btnSort.SetActive(false);
    }

    public void OnBtnInvenUpPanel()
    {
        if (itemupgradepopup.activeSelf)
        {
            return;
        }
        // Opens the capacity expansion panel unless the upgrade popup is open.
        invenuppanel.SetActive(true);
    }

    public void OnBtnItemDetailPanel()
    {
        // Shows the detail panel and then fills it for the cursor cell; RefleshDetail needs the
        // panel's children to exist.
        detailpanel.SetActive(true);
        RefleshDetail();
    }

    public void CloseInvenUpPanel()
    {
        invenuppanel.SetActive(false);
    }

    public void CloseItemDetailPanel()
    {
        detailpanel.SetActive(false);
    }

    /// <summary>
    /// Returns a new list of the entries whose item type equals _type, in inventory order.
    /// </summary>
    public List<InventoryCell> ViewItems(ItemData.ItemType _type)
    {
        return ItemStates.liInven.Where((item) => AppData.GetItemData(item.nID).eType == _type).ToList();
    }

    /// <summary>
    /// Upgrade material candidates: entries with the same rarity level as _selected. It excludes
    /// _selected itself and any entry equipped as weapon, cloth or pet, compared by nIdx. Type is
    /// not checked here; callers pass liCurrent_type, already filtered to the weapon or cloth tab.
    /// </summary>
    public List<InventoryCell> GetItems_SelectedLevels(List<InventoryCell> _list, InventoryCell _selected)
    {
        return _list.Where((item) => (AppData.GetItemData(item.nID).nLevel == AppData.GetItemData(_selected.nID).nLevel)
        && (item.nIdx != _selected.nIdx) && (item.nIdx != AppData.nWeapon_Idx) && (item.nIdx != AppData.nCloth_Idx) && (item.nIdx != AppData.nPet_Idx)).ToList();
    }

    /// <summary>
    /// Compares strName with the default culture-aware string comparer.
    /// </summary>
    public List<InventoryCell> GetSortByName_Ascending(List<InventoryCell> _list)
    {
        return _list.OrderBy(item => AppData.GetItemData(item.nID).strName).ToList();
    }

    public List<InventoryCell> GetSortByName_Descending(List<InventoryCell> _list)
    {
        return _list.OrderByDescending(item => AppData.GetItemData(item.nID).strName).ToList();
    }

    /// <summary>
    /// DateTime.Parse uses the current culture and throws FormatException when a dtGet string
    /// cannot be read.
    /// </summary>
    public List<InventoryCell> GetSortByGetDate_Ascending(List<InventoryCell> _list)
    {
        return _list.OrderBy(item => DateTime.Parse(item.dtGet)).ToList();
    }

    public List<InventoryCell> GetSortByGetDate_Descending(List<InventoryCell> _list)
    {
        return _list.OrderByDescending(item => DateTime.Parse(item.dtGet)).ToList();
    }

    public List<InventoryCell> GetSortByLevel_Ascending(List<InventoryCell> _list)
    {
        return _list.OrderBy(item => AppData.GetItemData(item.nID).nLevel).ToList();
    }

    public List<InventoryCell> GetSortByLevel_Descending(List<InventoryCell> _list)
    {
        return _list.OrderByDescending(item => AppData.GetItemData(item.nID).nLevel).ToList();
    }

    /// <summary>
    /// Writes _items into the grid cells in order, resets scrolling to the top, moves the equipped
    /// markers, and updates the character preview and the capacity text. Cell k shows item k, and
    /// cells past the end of the list are blanked. Items beyond the last cell are not drawn but
    /// still count in the capacity text.
    /// </summary>
    public void RefleshContent(List<InventoryCell> _items)
    {
        Contents.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        var items = _items;
        GameObject equip_w_cell = null, equip_c_cell = null, equip_p_cell = null;
        // The first child of Contents is skipped, so item k goes to child k + 1, the same offset
        // ProcAddInven uses.
        for (int i = 1; i < Contents.transform.childCount; i++)
        {
            GameObject cell = Contents.transform.GetChild(i).gameObject;
            int nIdx = i - 1;
            if (nIdx < items.Count)
            {
                if (cell.GetComponent<CollectionContent>())
                {
                    var item = items[nIdx];
                    ItemData data = AppData.GetItemData(item.nID);
                    // Code and Cell are cleared first, so an entry whose item state is not 1
                    // leaves its cell empty.
                    cell.GetComponent<CollectionContent>().nCode = -1;
                    cell.GetComponent<CollectionContent>().Cell = null;
                    if (data != null)
                    {
                        string strName = data.strName;
                        if (AppData.GetItemState(strName) == 1)
                        {
                            cell.GetComponent<CollectionContent>().nType = (int)data.eType;
                            cell.GetComponent<CollectionContent>().nCode = item.nID;
                            cell.GetComponent<CollectionContent>().strName = strName;
                            cell.GetComponent<CollectionContent>().Cell = item;
                            // In upgrade mode cursor moves to the cell now holding the entry being
                            // upgraded, so the selection follows that entry when the grid is
                            // redrawn.
                            if (bUpgradeMode)
                            {
                                if (cell_UpgradeOri != null)
                                {
                                    if (cell_UpgradeOri.nIdx == item.nIdx)
                                    {
                                        cursor = cell;
                                    }
                                }
                            }
                            // For each type only the first grid cell matching the equipped code
                            // and index is kept for the marker.
                            if (data.eType == ItemData.ItemType.Item_Weapon)
                            {
                                if (equip_w_cell == null)
                                {
                                    if (data.nProductID == AppData.nWeapon && item.nIdx == AppData.nWeapon_Idx)
                                    {
                                        equip_w_cell = cell;
                                    }
                                }
                            }
                            else if (data.eType == ItemData.ItemType.Item_Cloth)
                            {
                                if (equip_c_cell == null)
                                {
                                    if (data.nProductID == AppData.nCloth && item.nIdx == AppData.nCloth_Idx)
                                    {
                                        equip_c_cell = cell;
                                    }
                                }
                            }
                            else if (data.eType == ItemData.ItemType.Item_Pet)
                            {
                                if (equip_p_cell == null)
                                {
                                    if (data.nProductID == AppData.nPet && item.nIdx == AppData.nPet_Idx)
                                    {
                                        equip_p_cell = cell;
                                    }
                                }
                            }
                        }
                    }
                    cell.GetComponent<CollectionContent>().Init();
                }
            }
            else
            {
                if (cell.GetComponent<CollectionContent>())
                {
                    cell.GetComponent<CollectionContent>().nType = 0;
                    cell.GetComponent<CollectionContent>().nCode = -1;
                    cell.GetComponent<CollectionContent>().strName = "";
                    cell.GetComponent<CollectionContent>().Cell = null;
                    cell.GetComponent<CollectionContent>().Init();
                }
            }
        }
        // Searched over the whole list, including entries beyond the grid, to decide whether a
        // marker must be hidden.
        equip_weapon = items.Find(cell => cell.nID == AppData.nWeapon && cell.nIdx == AppData.nWeapon_Idx);
        equip_cloth = items.Find(cell => cell.nID == AppData.nCloth && cell.nIdx == AppData.nCloth_Idx);
        equip_pet = items.Find(cell => cell.nID == AppData.nPet && cell.nIdx == AppData.nPet_Idx);
        //무기장착표시
        if (cursor_equip_weapon != null)
        {
            // The marker is re-parented onto the equipped cell and centred on it. If the equipped
            // entry is in the list but not in the grid, the marker keeps its current state; only
            // an entry missing from the list hides it.
            if (equip_w_cell != null)
            {
                cursor_equip_weapon.transform.SetParent(equip_w_cell.transform);
                cursor_equip_weapon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                cursor_equip_weapon.SetActive(true);
            }
            else
            {
                if (equip_weapon == null)
                {
                    cursor_equip_weapon.SetActive(false);
                }
            }
        }
        //의상장착표시
        if (cursor_equip_cloth != null)
        {
            if (equip_c_cell != null)
            {
                cursor_equip_cloth.transform.SetParent(equip_c_cell.transform);
                cursor_equip_cloth.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                cursor_equip_cloth.SetActive(true);
            }
            else
            {
                if (equip_cloth == null)
                {
                    cursor_equip_cloth.SetActive(false);
                }
            }
        }
        //펫장착표시
        if (cursor_equip_pet != null)
        {
            if (equip_p_cell != null)
            {
                cursor_equip_pet.transform.SetParent(equip_p_cell.transform);
                cursor_equip_pet.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                cursor_equip_pet.SetActive(true);
            }
            else
            {
                if (equip_pet == null)
                {
                    cursor_equip_pet.SetActive(false);
                }
            }
        }
        //캐릭터 미리보기
        if (AppData.GetItemData(AppData.nCloth) != null)
        {
            // The preview follows AppData's equipped codes, not the list, so it is the same on
            // every tab. A pet code with no item data removes the pet preview.
            PlayerViewerCtrl.Instance.SetThis(AppData.GetItemData(AppData.nCloth).strName);
        }
        if (AppData.GetItemData(AppData.nWeapon) != null)
        {
            PlayerViewerCtrl.Instance.SetThisWeapon(AppData.GetItemData(AppData.nWeapon).strName);
        }
        if (AppData.GetItemData(AppData.nPet) != null)
        {
             PlayerViewerCtrl.Instance.SetThisPet(AppData.GetItemData(AppData.nPet).strName);
        }
        else if (AppData.GetItemData(AppData.nPet) == null)
        {
            PlayerViewerCtrl.Instance.DelThisPet();
        }
        // E.g. 12 / 20 for twelve listed entries and a capacity of 20; on the all-items tab this
        // is inventory use.
        txtCapacity.text = string.Format("{0} / {1}", items.Count, AppData.nInventoryCapacity);
    }

    public void OnBtnAddInventory()
    {
        ProcAddInven();
    }

    /// <summary>
    /// Renumbers ItemStates.liInven so each entry's nIdx equals its position, which every lookup by
    /// nIdx relies on. Call it right after a removal, with prev_w_cell, prev_c_cell and prev_p_cell
    /// captured beforehand, so the equipped indices follow their entries. cell_UpgradeOri is
    /// re-pointed to the entry that carries its nIdx.
    /// </summary>
    public void RefleshInventoryIdx()
    {
        var selected_item = cell_UpgradeOri;
        for (int i = 0; i < ItemStates.liInven.Count; i++)
        {
            int j = i;
            if (cell_UpgradeOri != null)
            {
                if (selected_item != null)
                {
                    if (ItemStates.liInven[i].nIdx == selected_item.nIdx)
                    {
                        cell_UpgradeOri = ItemStates.liInven[i];
                    }
                }
            }
            // The upgrade bonus is kept under nIdx, so it moves with the cell.
            if (ItemStates.liInven[i].nIdx != j)
            {
                // Example after removing index 2 of five: the entry with nIdx 3 copies its bonus
                // from key _3 to _2 and zeroes _3, then nIdx 4 moves _4 to _3. Keys only move down
                // and the loop ascends, so each source key is read before it is overwritten.
                ObscuredPrefs.SetFloat(string.Format("etc_upgrade_percent_{0}", j), ObscuredPrefs.GetFloat(string.Format("etc_upgrade_percent_{0}", ItemStates.liInven[i].nIdx), 0.0f));
                ObscuredPrefs.SetFloat(string.Format("etc_upgrade_percent_{0}", ItemStates.liInven[i].nIdx), 0.0f);
            }
            ItemStates.liInven[i].nIdx = j;
        }
        //장착아이템들의 인덱스 번호 갱신
        if (prev_w_cell != null)
        {
            // A null capture leaves the stored index unchanged; an unequipped slot has index -1
            // and was captured as null.
            AppData.nWeapon_Idx = prev_w_cell.nIdx;
        }
        if (prev_c_cell != null)
        {
            AppData.nCloth_Idx = prev_c_cell.nIdx;
        }
        if (prev_p_cell != null)
        {
            AppData.nPet_Idx = prev_p_cell.nIdx;
        }
    }

    /// <summary>
    /// Validates and rolls an item upgrade. A missing material, a maxed item or a missing material
    /// cell shows a caution instead. After confirmation and a same-rarity check, success needs
    /// Random.value at or below the base chance for the current upgrade plus the bonus stored under
    /// this entry's nIdx. With a base of 0.5 and a 0.1 bonus, rolls up to 0.6 succeed.
    /// </summary>
    public void OnBtnItemUpgrade()
    {
        if (cell_add == null)
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_NoUpgradeMat_Caution"), null, null, true);
            return;
        }
        if (cell_UpgradeOri.Upgrade < AppData.nMaxItemUpgradeCount)
        {
            if (cursor_add != null)
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ItemUpgarde_Ask"), () =>
                {
                    if (cell_UpgradeOri != null && cell_add != null)
                    {
                        if (AppData.GetItemData(cell_UpgradeOri.nID).nLevel == AppData.GetItemData(cell_add.nID).nLevel)
                        {
                            // Random.value lies in the range 0 to 1 inclusive, so a combined
                            // chance of 1 or more always succeeds.
                            float fResult = UnityEngine.Random.value;
                            float fCurrentOriUpgradePercent = ObscuredPrefs.GetFloat(string.Format("etc_upgrade_percent_{0}", cell_UpgradeOri.nIdx), 0.0f);
                            bool bSuccess = (fResult <= AppData.GetUpgradePercent(cell_UpgradeOri.Upgrade) + (fCurrentOriUpgradePercent));
                            if(bSuccess)
                            {
                                // Success zeroes both stored bonuses. Failure zeroes the
                                // material's bonus and raises the original's by 0.1 below upgrade
                                // 10 and by 0.05 from 10 on, improving the next attempt.
                                ObscuredPrefs.SetFloat(string.Format("etc_upgrade_percent_{0}", cell_add.nIdx), 0.0f);
                                ObscuredPrefs.SetFloat(string.Format("etc_upgrade_percent_{0}", cell_UpgradeOri.nIdx), 0.0f);
                            }
                            else
                            {
                                ObscuredPrefs.SetFloat(string.Format("etc_upgrade_percent_{0}", cell_add.nIdx), 0.0f);
                                float fRandomPercent = cell_UpgradeOri.Upgrade < 10 ? 0.1f : 0.05f;
                                ObscuredPrefs.SetFloat(string.Format("etc_upgrade_percent_{0}", cell_UpgradeOri.nIdx), fCurrentOriUpgradePercent + fRandomPercent);
                            }
                            // The roll and bonus take effect now; consuming the material and
                            // raising the upgrade count wait for UpgradeSave after the animation.
                            bItemUpgradeProc = true;
                            StartCoroutine(ItemUpgradeUIAnim(bSuccess));
                        }
                        else
                        {
                            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ItemUpgrade_Level_Caution"), null, null, true);
                        }
                    }
                });
                return;
            }
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_NoUpgradeMat_Caution"), null, null, true);
            return;
        }
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_MaxUpgrade_Caution"), null, null, true);
    }

    /// <summary>
    /// Consumes one unit of material, removing the entry and renumbering the inventory when it runs
    /// out, then raises the upgrade on success. The increment runs after renumbering, so
    /// cell_UpgradeOri's nIdx already matches its new slot. It also runs before cell_add is
    /// cleared, because ItemUpgrade checks it. The inventory binary is saved and loaded again a
    /// frame later, and UpgradeAfter redraws a frame after that.
    /// </summary>
    IEnumerator UpgradeSave(bool _result)
    {
        cell_add.nCount--;
        if (cell_add.nCount <= 0)
        {
            prev_w_cell = AppData.nWeapon_Idx != -1 ? ItemStates.liInven[AppData.nWeapon_Idx] : null;
            prev_c_cell = AppData.nCloth_Idx != -1 ? ItemStates.liInven[AppData.nCloth_Idx] : null;
            prev_p_cell = AppData.nPet_Idx != -1 ? ItemStates.liInven[AppData.nPet_Idx] : null;
            ItemStates.liInven.Remove(cell_add);
            if (ItemStates.liInven.Find(c => c.nID == cell_add.nID) == null)
            {
                AppData.SetItemState(AppData.GetItemData(cell_add.nID).strName, 0);
            }
            RefleshInventoryIdx();
            // Only a used-up material cell loses its highlight.
            cursor_add.transform.Find("select").gameObject.SetActive(false);
        }
        if (_result)
        {
            ItemUpgrade();
        }
        AppData.Save();
        cell_add = null;
        cursor_add = null;
        AppData.UserInventoryCtrl.SaveInventory_Bin();
        yield return null;
        AppData.UserInventoryCtrl.LoadInventory_Bin();
        yield return null;
        UpgradeAfter();
    }

    /// <summary>
    /// Returns to the weapon or cloth tab of the upgraded item, refreshes the upgrade popup and
    /// shows the same-rarity candidates again, then clears bItemUpgradeProc. Its SelectPage call
    /// also sets nPrevCursor to that tab, so HideItemUpgradePopup later returns there.
    /// </summary>
    private void UpgradeAfter()
    {
        ItemData.ItemType k = AppData.GetItemData(cell_UpgradeOri.nID).eType;
        if (k == ItemData.ItemType.Item_Weapon)
        {
            SelectPage(1);
        }
        else if (k == ItemData.ItemType.Item_Cloth)
        {
            SelectPage(2);
        }
        RefleshItemUpgradePopup();
        RefleshContent(GetItems_SelectedLevels(liCurrent_type, cell_UpgradeOri));
        bItemUpgradeProc = false;
    }

    /// <summary>
    /// Slides the material icon from x 110 to x -220 while fading it out over one second, then
    /// plays the particle effect for its main duration and reports the result. On failure with a
    /// rewarded video available, the user may watch it. A completed video skips UpgradeSave, so no
    /// material is consumed, while the bonus values written in OnBtnItemUpgrade remain. Every other
    /// outcome runs UpgradeSave.
    /// </summary>
    IEnumerator ItemUpgradeUIAnim(bool _result)
    {
        GameObject goItemCell_Bef = itemupgradepopup.transform.Find("listbg").gameObject;
        GameObject goItemCellImg_Bef = goItemCell_Bef.transform.Find("ori").gameObject;
        GameObject goItemCellImg_Add = goItemCell_Bef.transform.Find("add").Find("icon").gameObject;

        float _timer = 0.0f;
        float _maxTimer = 1.0f;
        Vector2 pos_start = new Vector2(110, 0);
        Vector2 pos_end   = new Vector2(-220, 0);
        Color col_start = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        Color col_end = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        while (_timer < _maxTimer)
        {
            // _timer / _maxTimer stays below 1 inside the loop, so the last frame drawn stops just
            // short of the end position.
            goItemCellImg_Add.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(pos_start, pos_end, _timer / _maxTimer);
            goItemCellImg_Add.GetComponent<Image>().color = Color.Lerp(col_start, col_end, _timer / _maxTimer);
            yield return null;
            _timer += Time.deltaTime;
        }
        EvolutionEffect.SetActive(true);
        GameObject parEffect = EvolutionEffect.transform.Find("petshop_eff").gameObject;
        parEffect.SetActive(true);
        parEffect.transform.localPosition = new Vector3(-382, 56.0f, 0.0f);
        parEffect.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(parEffect.GetComponent<ParticleSystem>().main.duration);
        parEffect.SetActive(false);
        EvolutionEffect.SetActive(false);
        if (_result)
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Upgrade_Success"), null, null, true);
        }
        else
        {
            // ShowVideo's first callback marks a watched video and its second only completion.
            // Declining the message also counts as complete, so the wait below ends once the user
            // chooses.
            if (ZYAdAggregate.instance.IsVideoAvaliable("视频"))
            {
                bool isVideoComplete = false;
                bool isVideoSuccess = false;
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Upgrade_Failed"), () =>
                {
                    ZYAdAggregate.instance.ShowVideo(() =>
                    {
                        isVideoComplete = true;
                        isVideoSuccess = true;
                    }, () =>
                    {
                        isVideoComplete = true;
                    }, "视频");
                }, () => { isVideoComplete = true; });


                yield return new WaitUntil(() => isVideoComplete);

                if (isVideoSuccess)
                {
                    cell_add = null;
                    cursor_add = null;
                    UpgradeAfter();
                    MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Upgrade_Save_Item"), null, null, true);
                    yield break;
                }
            }
        }
        StartCoroutine(UpgradeSave(_result));
    }

    /// <summary>
    /// Raises the upgrade count of a weapon or cloth entry by one and writes the entry back at its
    /// nIdx. Other types, or a missing original or material, change nothing.
    /// </summary>
    public void ItemUpgrade()
    {
        if (cell_UpgradeOri != null && cell_add != null)
        {
            ItemData.ItemType k = AppData.GetItemData(cell_UpgradeOri.nID).eType;
            if (k == ItemData.ItemType.Item_Weapon || k == ItemData.ItemType.Item_Cloth)
            {
                cell_UpgradeOri.Upgrade++;
                ItemStates.liInven[cell_UpgradeOri.nIdx] = cell_UpgradeOri;
            }
        }
    }

    /// <summary>
    /// Buys more slots for 100 rubies when the new capacity stays within the maximum. With a
    /// capacity of 20 and a step of 8, capacity becomes 28 and two line objects and eight cells are
    /// added. nPrevLineCount is taken after the increase, so it equals 7 lines. All lines and cells
    /// are then repositioned with Awake's formulas at a height of 822.5.
    /// </summary>
    void ProcAddInven()
    {
        if ((AppData.nRuby - 100) >= 0)
        {
            if ((AppData.nInventoryCapacity + AppData.nOnceAddSizeInventoryCapacity) <= AppData.nMaxInventoryCapacity)
            {
                AppData.nRuby -= 100;
                AppData.nInventoryCapacity += AppData.nOnceAddSizeInventoryCapacity;
                int nAddedLineCount = AppData.nOnceAddSizeInventoryCapacity / 4;
                int nPrevLineCount = (int)AppData.nInventoryCapacity / 4;
                float fSizeWidth = 29.375f * (int)AppData.nInventoryCapacity;
                float fAnchorStartX = fSizeWidth / 2.0f - 100.0f - 3.0f;
                float fAnchorStartY = -168.8f;
                float fAnchorStartX2 = fSizeWidth / 2.0f - 100.0f;
                float fSpareBetweenLinesY = 113.5f;
                float fSpareBetweenX = 113.0f;
                float fSpareBetweenY = 113.0f;
                Contents.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, fSizeWidth);
                for (int y = 0; y < nAddedLineCount; y++)
                {
                    Instantiate(ori_invenline, Contents.transform.Find("lines"));
                }
                for (int i = 0; i < AppData.nOnceAddSizeInventoryCapacity; i++)
                {
                    Instantiate(ori_invencell, Contents.transform);
                }
                int j = 0;
                for (int y = 0; y < nPrevLineCount; y++)
                {
                    Contents.transform.Find("lines").GetChild(y).gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, fAnchorStartX - fSpareBetweenLinesY * ((float)y));
                    for (int x = 0; x < 4; x++)
                    {
                        // Cell j is child j + 1 of Contents, the same offset RefleshContent reads.
                        Contents.transform.GetChild(j + 1).gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(fAnchorStartY + fSpareBetweenX * ((float)x), fAnchorStartX2 - fSpareBetweenY * ((float)y));
                        j++;
                    }
                }
                // Redraws so the new empty cells and the new capacity text appear.
                SelectPage(nCursor);
            }
            else
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AddInven_Caution"), null, null, true);
            }
        }
        else
        {   
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), null, null, true);
        }
    }

    public void OnBtnEqOrUnEqInDetail()
    {
        // Equips or unequips according to nEqOrUnEq from the last RefleshDetail, then redraws the
        // tab to move the markers.
        if(nEqOrUnEq == 0)
        {
            OnBtnEquip();
        }
        else
        {
            OnBtnUnEquip();
        }
        SelectPage(nCursor);
    }

    /// <summary>
    /// Unequips the cursor item only if this exact inventory index is the equipped one of its type.
    /// Weapon and cloth fall back to the default IDs with index -1, and the lobby player is deleted
    /// and recreated. A pet is set to -1 and CreatePet is called. Each change is saved at once, and
    /// the detail panel is refreshed afterwards.
    /// </summary>
    public void OnBtnUnEquip()
    {
        if (cursor == null) return;
        CollectionContent cur_cell = cursor.GetComponent<CollectionContent>();
        // The lobby controller is found by the RobyScene object name.
        GameObject goPlayerMgr = GameObject.Find("RobyScene");
        if (cur_cell != null)
        {
            SoundManager.Instance.Play("sfx_inven_equip_01");
            if (cur_cell.nType == (int)ItemData.ItemType.Item_Cloth) //chk cloth
            {
                if (AppData.nCloth != ItemData.nClothID && AppData.nCloth_Idx == cur_cell.Cell.nIdx)
                {
                    AppData.nCloth = ItemData.nClothID;
                    AppData.nCloth_Idx = -1;
                    AppData.Save();
                    goPlayerMgr.GetComponent<RobySceneCtrl>().DeletePlayer();
                    goPlayerMgr.GetComponent<RobySceneCtrl>().CreatePlayer();
                }
            }
            else if (cur_cell.nType == (int)ItemData.ItemType.Item_Weapon)      //weapon
            {
                if (AppData.nWeapon != ItemData.nWeaponID && AppData.nWeapon_Idx == cur_cell.Cell.nIdx)
                {
                    AppData.nWeapon = ItemData.nWeaponID;
                    AppData.nWeapon_Idx = -1;
                    AppData.Save();
                    goPlayerMgr.GetComponent<RobySceneCtrl>().DeletePlayer();
                    goPlayerMgr.GetComponent<RobySceneCtrl>().CreatePlayer();
                }
            }
            else if (cur_cell.nType == (int)ItemData.ItemType.Item_Pet)         //pet
            {
                if(AppData.nPet != -1 && AppData.nPet_Idx == cur_cell.Cell.nIdx)
                {
                    AppData.nPet = -1;
                    AppData.nPet_Idx = -1;
                    AppData.Save();
                    PetBase.CreatePet();
                }
            }
            RefleshDetail();
        }
    }

    /// <summary>
    /// Enters upgrade mode for the cursor item when it is below the maximum upgrade count. It
    /// remembers the item's cell, switches to its weapon or cloth tab and filters the grid to
    /// same-rarity candidates. It hides the tab bar, side, bottom and close buttons and the detail
    /// panel, then shows the upgrade popup.
    /// </summary>
    public void ShowItemUpgradePopup()
    {
        if (cursor != null)
        {
            cell_UpgradeOri = cursor.GetComponent<CollectionContent>().Cell;
            if (cell_UpgradeOri != null && cell_UpgradeOri.Upgrade < AppData.nMaxItemUpgradeCount)
            {
                cursor_UpgradeOri = cursor;
                bUpgradeMode = true;
                if (AppData.GetItemData(cell_UpgradeOri.nID).eType == ItemData.ItemType.Item_Weapon)
                {
                    SelectPage(1);
                }
                else if (AppData.GetItemData(cell_UpgradeOri.nID).eType == ItemData.ItemType.Item_Cloth)
                {
                    SelectPage(2);
                }
                RefleshContent(GetItems_SelectedLevels(liCurrent_type, cell_UpgradeOri));
                GameObject goParent = gameObject;
                goParent.transform.Find("tap").gameObject.SetActive(false);
                goParent.transform.Find("left").gameObject.SetActive(false);
                goParent.transform.Find("bottom").gameObject.SetActive(false);
                goParent.transform.Find("close").gameObject.SetActive(false);
                CloseItemDetailPanel();
                itemupgradepopup.SetActive(true);
                RefleshItemUpgradePopup();
            }
        }
    }

    /// <summary>
    /// Draws the upgrade popup from cell_UpgradeOri and, once chosen, cell_add: icons, names,
    /// current and next stat values and the success chance. It resets the material icon position
    /// and colour that ItemUpgradeUIAnim changed and hides that icon when no material is chosen. It
    /// warns when the material carries more upgrades than the original.
    /// </summary>
    public void RefleshItemUpgradePopup()
    {
        InventoryCell add_item = null;
        ItemData current_data = null, add_data = null;
        // current_data is read only when both cell_UpgradeOri and cursor are set; the name and
        // sprite lookups below rely on it.
        if (cell_UpgradeOri != null && cursor != null)
        {
            current_data = AppData.GetItemData(cell_UpgradeOri.nID);
        }
        if (cell_add != null && cursor_add != null)
        {
            // The material entry is read from the live list at its nIdx.
            add_item = ItemStates.liInven[cell_add.nIdx];
            add_data = AppData.GetItemData(cell_add.nID);
        }
        Sprite curr_sprite = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", current_data.strName)));
        Sprite add_sprite = null;
        GameObject goItemCell_Bef = itemupgradepopup.transform.Find("listbg").gameObject;
        GameObject goItemCellImg_Bef = goItemCell_Bef.transform.Find("ori").gameObject;
        GameObject goItemCellImg_Add = goItemCell_Bef.transform.Find("add").Find("icon").gameObject;
        goItemCellImg_Bef.GetComponent<Image>().overrideSprite = curr_sprite;
        goItemCellImg_Bef.GetComponentInChildren<Text>().text = string.Format("+{0} {1}", cell_UpgradeOri.Upgrade, LocalizedDiscription.GetDiscript(string.Format("disc_{0}", current_data.strName)));
        goItemCellImg_Add.SetActive(true);
        goItemCellImg_Add.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
        goItemCellImg_Add.GetComponent<Image>().color = Color.white;
        if (add_item != null)
        {
            add_sprite = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", add_data.strName)));
            goItemCellImg_Add.GetComponent<Image>().overrideSprite = add_sprite;
            if (cell_UpgradeOri.Upgrade < cell_add.Upgrade)
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ItemUpgrade_Caution2"), null, null, true);
            }
        }
        else
        {
            goItemCellImg_Add.SetActive(false);
        }
        Text t_curatk = itemupgradepopup.transform.Find("before").gameObject.GetComponent<Text>();
        Text t_nextatk = itemupgradepopup.transform.Find("after").gameObject.GetComponent<Text>();
        Text caution = itemupgradepopup.transform.Find("cautionbg").Find("per").gameObject.GetComponent<Text>();
        // Stat values come from AppData for the current upgrade and for upgrade + 1, so the after
        // text previews the next level.
        if (AppData.GetItemData(cell_UpgradeOri.nID).eType == ItemData.ItemType.Item_Weapon)
        {
            t_curatk.text = string.Format("{0} : {1:0.0}", LocalizedDiscription.GetDiscript("disc_Attack"), AppData.GetWeaponAttack((int)current_data.nLevel, cell_UpgradeOri.Upgrade));
            t_nextatk.text = string.Format("{0} : {1:0.0}", LocalizedDiscription.GetDiscript("disc_Attack"), AppData.GetWeaponAttack((int)current_data.nLevel, cell_UpgradeOri.Upgrade + 1));
        }
        else if (AppData.GetItemData(cell_UpgradeOri.nID).eType == ItemData.ItemType.Item_Cloth)
        {
            t_curatk.text = string.Format("{0} : {1:0.0}", LocalizedDiscription.GetDiscript("disc_HP"), AppData.GetClothHealthPoint((int)current_data.nLevel, cell_UpgradeOri.Upgrade));
            t_nextatk.text = string.Format("{0} : {1:0.0}", LocalizedDiscription.GetDiscript("disc_HP"), AppData.GetClothHealthPoint((int)current_data.nLevel, cell_UpgradeOri.Upgrade + 1));
        }
        float fCurrentOriUpgradePercent = ObscuredPrefs.GetFloat(string.Format("etc_upgrade_percent_{0}", cell_UpgradeOri.nIdx), 0.0f);
        // The chance text shows base and stored bonus as percentages, so 0.5 and 0.1 print as
        // 50.0% and +10%.
        caution.text = string.Format("{0} : {1:0.0}%<color=#1BDB85FF>+{2}%</color>", LocalizedDiscription.GetDiscript("disc_ItemUpgradePercent"),
            AppData.GetUpgradePercent(cell_UpgradeOri.Upgrade) * 100.0f,
            fCurrentOriUpgradePercent * 100.0f);
    }

    /// <summary>
    /// Leaves upgrade mode: restores the hidden chrome, returns to the tab saved in nPrevCursor
    /// and, unless closing, reopens the detail panel. State is cleared last, so the SelectPage
    /// redraw still runs in upgrade mode. That redraw moves cursor back onto the upgraded item's
    /// cell before the detail panel reads it.
    /// </summary>
    public void HideItemUpgradePopup(bool _close)
    {
        GameObject goParent = gameObject;
        goParent.transform.Find("tap").gameObject.SetActive(true);
        goParent.transform.Find("left").gameObject.SetActive(true);
        goParent.transform.Find("close").gameObject.SetActive(true);
        goParent.transform.Find("bottom").gameObject.SetActive(true);
        SelectPage(nPrevCursor);
        if (!_close)
        {
            OnBtnItemDetailPanel();
        }
        itemupgradepopup.SetActive(false);
        bUpgradeMode = false;
        cursor_UpgradeOri = null;
        cursor_add = null;
        cell_add = null;
        cell_UpgradeOri = null;
    }

    /// <summary>
    /// Equips the cursor item when its name is owned and its index is not already in that slot,
    /// saves, and rebuilds the lobby player or pet. Each slot stores one code and one index, so
    /// equipping replaces the previous item of the same type.
    /// </summary>
    public void OnBtnEquip()
    {
        CollectionContent cur_cell    = cursor.GetComponent<CollectionContent>();
        GameObject goPlayerMgr = GameObject.Find("RobyScene");
        if(cur_cell != null)
        {
            int nType       = cur_cell.nType;
            int nCode       = cur_cell.nCode;
            string strName  = cur_cell.strName;
            SoundManager.Instance.Play("sfx_inven_equip_01");
            if (nType == (int)ItemData.ItemType.Item_Cloth) //chk cloth
            {
                if (AppData.GetItemState(strName) == 1)
                {
                    if (AppData.nCloth_Idx != cur_cell.Cell.nIdx)
                    {
                        AppData.nCloth = nCode;
                        AppData.nCloth_Idx = cur_cell.Cell.nIdx;
                        AppData.Save();
                        goPlayerMgr.GetComponent<RobySceneCtrl>().DeletePlayer();
                        goPlayerMgr.GetComponent<RobySceneCtrl>().CreatePlayer();
                    }
                }
            }
            else if(nType == (int)ItemData.ItemType.Item_Weapon)      //weapon
            {
                if (AppData.GetItemState(strName) == 1)
                {
                    if (AppData.nWeapon_Idx != cur_cell.Cell.nIdx)
                    {
                        AppData.nWeapon = nCode;
                        AppData.nWeapon_Idx = cur_cell.Cell.nIdx;
                        AppData.Save();
                        goPlayerMgr.GetComponent<RobySceneCtrl>().DeletePlayer();
                        goPlayerMgr.GetComponent<RobySceneCtrl>().CreatePlayer();
                    }
                }
            }
            else if (nType == (int)ItemData.ItemType.Item_Pet)    //pet
            {
                if (AppData.GetItemState(strName) == 1)
                {
                    if (AppData.nPet_Idx != cur_cell.Cell.nIdx)
                    {
                        AppData.nPet = nCode;
                        AppData.nPet_Idx = cur_cell.Cell.nIdx;
                        AppData.Save();
                        PetBase.CreatePet();
                    }
                }
            }
            RefleshDetail();
        }
    }

    /// <summary>
    /// Raises a pet by one step from steps 1 to 9, paying nLevelupStoneCosts[level - 1, step]
    /// stones. A level 1 pet at step 3 pays 3 and moves to step 4, and the step is capped at 10. It
    /// adds the cost to the usingpetrstone archive value, increments the pet_levelup counters,
    /// saves, plays the spark and redraws. Too few stones shows a caution instead.
    /// </summary>
    public void OnBtnPetLevelUp()
    {
        CollectionContent current_cell = cursor.GetComponent<CollectionContent>();
        if (current_cell && (current_cell.nType == (int)ItemData.ItemType.Item_Pet))
        {
            ItemData data = AppData.GetItemData(current_cell.nCode);
            if (data != null)
            {
                PetDB.PetDatas.PetData petdata = AppData.liPets[data.strName];
                if ((petdata != null) && (1 <= petdata.nStep && petdata.nStep < 10))
                {
                    int nCost = nLevelupStoneCosts[petdata.nLevel-1, petdata.nStep];
                    if((AppData.nRevolutionStone - nCost) >= 0)
                    {
                        bPetUpgradeProc = true;
                        AppData.nRevolutionStone -= nCost;
                        petdata.nStep = Mathf.Min(petdata.nStep + 1, 10); //최대레벨10
                        //강화에 사용된 혁명석 갯수
                        ArchiveDatas.dicArchiveParams["usingpetrstone"] += nCost;
                        CustomFlagUser.Instance.Counting("pet_levelup");
                        CustomFlagUser.Instance.Counting_Retention("pet_levelup");
                        SoundManager.Instance.Play("sfx_button_upgrade+pet_01");
                        AppData.Save();
                        SparkLev();
                        RefleshDetail();
                        SelectPage(nCursor);
                    }
                    else
                    {
                        SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_PetStone_Caution"), null, null, true);
                    }
                }
            }
        }
    }

    public void SparkLev()
    {
        StartCoroutine(ProcLevSpark());
    }

    /// <summary>
    /// Plays the shop particle effect near the pet icon for the particle system's main duration,
    /// then clears bPetUpgradeProc.
    /// </summary>
    IEnumerator ProcLevSpark()
    {
        GameObject goDetailOptionBG_Pet = detailpanel.transform.Find("PetDetailPopup").gameObject.transform.Find("icon_bg").gameObject;
        EvolutionEffect.SetActive(true);
        GameObject parEffect = EvolutionEffect.transform.Find("petshop_eff").gameObject;
        parEffect.SetActive(true);
        Vector3 v3Pos = new Vector3(-252, -51, 0);
        parEffect.transform.localPosition = v3Pos;
        parEffect.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(parEffect.GetComponent<ParticleSystem>().main.duration);
        parEffect.SetActive(false);
        EvolutionEffect.SetActive(false);
        bPetUpgradeProc = false;
    }

    public void OnBtnRevolution()
    {
        // Opens the evolution panel for a pet cell; any other item type returns early.
        CollectionContent current_cell = cursor.GetComponent<CollectionContent>();
        if (current_cell && (current_cell.nType != (int)ItemData.ItemType.Item_Pet)) return;
        if (AppData.GetItemData(current_cell.nCode) != null)
        {
            evolutionpanel.SetActive(true);
            RefleshEvolution();
        }
    }

    /// <summary>
    /// Fills the evolution popup, comparing the current pet with the pet whose product code is one
    /// higher, the same rule Evolution uses. It resets the before icon and hides the full-screen
    /// result layers left by a previous run. Then it shows both descriptions, the chance from
    /// fRevolutionPercents, and stones owned against the cost, e.g. 80 / 50 for a level 1 pet.
    /// </summary>
    public void RefleshEvolution()
    {
        CollectionContent current_cell = cursor.GetComponent<CollectionContent>();
        if (current_cell && (current_cell.nType != (int)ItemData.ItemType.Item_Pet)) return;
        
        GameObject EvolutionPopup = evolutionpanel.transform.Find("PetEvolutionPopup").gameObject;
        GameObject BeforeState    = EvolutionPopup.transform.Find("Before").gameObject;
        GameObject NextState      = EvolutionPopup.transform.Find("After").gameObject;
        GameObject current_name   = BeforeState.transform.Find("name").gameObject;
        GameObject current_icon   = BeforeState.transform.Find("icon").gameObject;
        GameObject current_discript = BeforeState.transform.Find("discript").gameObject;
        GameObject next_name      = NextState.transform.Find("name").gameObject;
        GameObject next_icon      = NextState.transform.Find("icon").gameObject;
        GameObject next_discript  = NextState.transform.Find("discript").gameObject;
        GameObject goTxtPer       = EvolutionPopup.transform.Find("arrow").Find("Text").gameObject;
        GameObject goTxt_Stone    = EvolutionPopup.transform.Find("Bottom").Find("txtStone").gameObject;
        ItemData before_pet_data  = AppData.GetItemData(current_cell.nCode);
        ItemData after_pet_data   = AppData.GetItemData(current_cell.nCode + 1);
        PetDB.PetDatas.PetData current_pet_data = AppData.liPets[before_pet_data.strName];
        PetDB.PetDatas.PetData next_pet_data = AppData.liPets[after_pet_data.strName];
        GameObject evfullscreen   = evolutionpanel.transform.Find("black").gameObject;
        GameObject evoresult      = evfullscreen.transform.Find("EvolutionResult").gameObject;
        GameObject evofail        = evfullscreen.transform.Find("txtFail").gameObject;
        current_icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 16);
        current_icon.GetComponent<Image>().color = Color.white;
        evfullscreen.SetActive(false);
        evoresult.SetActive(false);
        evofail.SetActive(false);

        current_name.GetComponent<Text>().text = LocalizedDiscription.GetDiscript(string.Format("disc_{0}", before_pet_data.strName));
        next_name.GetComponent<Text>().text = LocalizedDiscription.GetDiscript(string.Format("disc_{0}", after_pet_data.strName));
        current_icon.GetComponent<Image>().overrideSprite = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", before_pet_data.strName)));
        next_icon.GetComponent<Image>().overrideSprite = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", after_pet_data.strName)));

        current_discript.GetComponent<Text>().text = string.Format("{0} : {1} {2:0.0}%\n", 
            LocalizedDiscription.GetDiscript("disc_Pet_BaseAttack"),
            LocalizedDiscription.GetDiscript("disc_SkillRatio"),
            current_pet_data.fNormalRatio * 100.0f);
        current_discript.GetComponent<Text>().text += string.Format("{0} : {1} ", 
            LocalizedDiscription.GetDiscript("disc_SkillPopupButton"),
            LocalizedDiscription.GetDiscript(current_pet_data.strSkill));
        // Type 1 pets format their description with their level; other types use fSkillRatio as a
        // percentage.
        if (current_pet_data.nType != 1)
        {
            current_discript.GetComponent<Text>().text += string.Format(LocalizedDiscription.GetDiscript(current_pet_data.strSkillDst), current_pet_data.fSkillRatio * 100.0f);
        }
        else
        {
            current_discript.GetComponent<Text>().text += string.Format(LocalizedDiscription.GetDiscript(current_pet_data.strSkillDst), current_pet_data.nLevel);
        }
        next_discript.GetComponent<Text>().text = string.Format("{0} : {1} {2:0.0}%\n",
            LocalizedDiscription.GetDiscript("disc_Pet_BaseAttack"),
            LocalizedDiscription.GetDiscript("disc_SkillRatio"),
             next_pet_data.fNormalRatio * 100.0f);
        next_discript.GetComponent<Text>().text += string.Format("{0} : {1} ", 
            LocalizedDiscription.GetDiscript("disc_SkillPopupButton"),
            LocalizedDiscription.GetDiscript(next_pet_data.strSkill));
        if (next_pet_data.nType != 1)
        {
            next_discript.GetComponent<Text>().text += string.Format(LocalizedDiscription.GetDiscript(next_pet_data.strSkillDst), next_pet_data.fSkillRatio * 100.0f);
        }
        else
        {
            next_discript.GetComponent<Text>().text += string.Format(LocalizedDiscription.GetDiscript(next_pet_data.strSkillDst), next_pet_data.nLevel);
        }
        // The chance reads 50% for a level 1 pet and 10% for a level 2 pet.
        goTxtPer.GetComponent<Text>().text = string.Format("{0}\n{1}%", 
            LocalizedDiscription.GetDiscript("disc_PetRevolutionPercent"),
            fRevolutionPercents[current_pet_data.nLevel] * 100.0f);

        goTxt_Stone.GetComponent<Text>().text = string.Format("{0} / {1}", 
            AppData.nRevolutionStone,
            nRevolutionStoneCosts[current_pet_data.nLevel]);
    }

    public void CloseEvolution()
    {
        evolutionpanel.SetActive(false);
    }

    /// <summary>
    /// Attempts an evolution for a pet at step 10 and level 1 or 2. Stones are paid before the
    /// outcome is checked, so a failed attempt still costs them. With the level 1 chance of 0.5, a
    /// roll of 0.4 succeeds and 0.7 fails. On success it saves, recreates the pet, counts the event
    /// and plays the success animation; a failure only plays the failure animation.
    /// </summary>
    public void Evolution()
    {
        CollectionContent current_cell = cursor.GetComponent<CollectionContent>();
        if (current_cell && (current_cell.nType != (int)ItemData.ItemType.Item_Pet)) return;
        ItemData pet_data = AppData.GetItemData(current_cell.nCode);
        if (pet_data != null)
        {
            PetDB.PetDatas.PetData petdata = AppData.liPets[pet_data.strName];
            if (petdata != null)
            {
                if (petdata.nStep >= 10 && (1 <= petdata.nLevel && petdata.nLevel < 3))
                {
                    int nCost = nRevolutionStoneCosts[petdata.nLevel];
                    int nResult = AppData.nRevolutionStone - nCost;
                    // Rolled before the stone check, but used only when enough stones are held.
                    float fResult = UnityEngine.Random.value;
                    float fPercent = fRevolutionPercents[petdata.nLevel];
                    if (nResult >= 0)
                    {
                        AppData.nRevolutionStone -= nCost;
                        //진화에 사용된 혁명석 갯수
                        ArchiveDatas.dicArchiveParams["usingpetrstone"] += nCost;
                        // Succeeds with the chance fRevolutionPercents[nLevel] that RefleshEvolution shows.
                        if (fResult < fPercent)//성공
                        {
                            bPetEvolutionProc = true;
                            SoundManager.Instance.Play("sfx_reward&achieve_01");
                            // The next form is the product with code + 1, matching what
                            // RefleshEvolution showed.
                            ItemData next_data = AppData.GetItemData(current_cell.nCode + 1);
                            // Marks the evolved form as owned so RefleshContent will draw the
                            // converted entry.
                            AppData.SetItemState(petdata.strNext, 1);
                            // Converts the selected inventory entry in place. Its nIdx is
                            // unchanged, so the equipped index stays valid.
                            current_cell.Cell.nID = next_data.nProductID;
                            if (AppData.nPet == current_cell.nCode && AppData.nPet_Idx == current_cell.Cell.nIdx)
                            {
                                AppData.nPet = next_data.nProductID;
                            }
                            // Addon steps are stored per pet name, so they are copied onto the
                            // next form's record.
                            PetDB.PetDatas.PetData next_petdata = AppData.liPets[petdata.strNext];
                            //돌림판 능력치 유지
                            next_petdata.nAddAttackStep = petdata.nAddAttackStep;
                            next_petdata.nAddNormalRatioStep = petdata.nAddNormalRatioStep;
                            next_petdata.nAddCooldownStep = petdata.nAddCooldownStep;
                            AppData.Save();
                            if (AppData.nPet != -1)
                            {
                                PetBase.CreatePet();
                            }
                            CustomFlagUser.Instance.Counting("pet_evolution");
                            CustomFlagUser.Instance.Counting_Retention("pet_evolution");
                            // Counts which phase was reached: evolving from level 1 reaches the
                            // second phase, from level 2 the third.
                            if (petdata.nLevel == 1)
                            {
                                CustomFlagUser.Instance.Counting("gain_pet_phase2");
                                CustomFlagUser.Instance.Counting_Retention("gain_pet_phase2");
                            }
                            else if (petdata.nLevel == 2)
                            {
                                CustomFlagUser.Instance.Counting("gain_pet_phase3");
                                CustomFlagUser.Instance.Counting_Retention("gain_pet_phase3");
                            }
                            StartCoroutine(EvolutionUIAnim(true));
                        }
                        else
                        {
                            StartCoroutine(EvolutionUIAnim(false));
                        }
                    }
                    else
                    {
                        SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_PetStone_Caution"), null, null, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the evolution presentation. The before icon slides right by 260 and fades over one
    /// second, then the particle effect plays. A full-screen layer fades in and out over 0.25 s
    /// each and settles at black with alpha 0.3 while the result image fades in. After 1.5 s the
    /// panel closes, and AfterEvolution redraws a frame later.
    /// </summary>
    IEnumerator EvolutionUIAnim(bool _result)
    {
        GameObject EvolutionPopup = evolutionpanel.transform.Find("PetEvolutionPopup").gameObject;
        GameObject goItemCellImg_Before = EvolutionPopup.transform.Find("Before").Find("icon").gameObject;
        GameObject _evFullScreen = evolutionpanel.transform.Find("black").gameObject;
        GameObject _evoResultImage = _evFullScreen.transform.Find("EvolutionResult").gameObject;
        GameObject _evoResultText = _evFullScreen.transform.Find("txtFail").gameObject;

        float _timer = 0.0f;
        float _maxTimer = 1.0f;
        Vector2 pos_start = new Vector2(0, 16);
        Vector2 pos_end = new Vector2(260, 16);
        Color col_start = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        Color col_end = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        _evFullScreen.SetActive(false);
        _evoResultImage.SetActive(false);
        while (_timer < _maxTimer)
        {
            goItemCellImg_Before.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(pos_start, pos_end, _timer / _maxTimer);
            goItemCellImg_Before.GetComponent<Image>().color = Color.Lerp(col_start, col_end, _timer / _maxTimer);
            yield return null;
            _timer += Time.deltaTime;
        }
        EvolutionEffect.SetActive(true);
        GameObject parEffect = EvolutionEffect.transform.Find("petshop_eff").gameObject;
        parEffect.SetActive(true);
        parEffect.transform.localPosition = new Vector3(135.0f, 45.0f, 0.0f);
        parEffect.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(parEffect.GetComponent<ParticleSystem>().main.duration);
        parEffect.SetActive(false);
        EvolutionEffect.SetActive(false);

        _timer = 0.0f;
        _maxTimer = 0.25f;
        _evFullScreen.SetActive(true);
        _evoResultImage.SetActive(false);
        while (_timer < _maxTimer)
        {
            _evFullScreen.GetComponent<Image>().color = Color.Lerp(col_end, col_start, _timer / _maxTimer);
            yield return null;
            _timer += Time.deltaTime;
        }
        _timer = 0.0f;
        _maxTimer = 0.25f;
        while (_timer < _maxTimer)
        {
            _evFullScreen.GetComponent<Image>().color = Color.Lerp(col_start, col_end, _timer / _maxTimer);
            yield return null;
            _timer += Time.deltaTime;
        }
        _evFullScreen.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.3f);
        _evoResultImage.SetActive(true);
        _evoResultText.SetActive(!_result);
        // Language selects the image pair: eType 0 uses indexes 0 and 1, any other value uses 2
        // and 3. Within a pair the first image is failure and the second success.
        int nIdx = (int)LocalizedDiscription.eType == 0 ? 0 : 2;
        Image img_evoresult = _evoResultImage.GetComponent<Image>();
        img_evoresult.overrideSprite = _result ? sprEvolutionResult[nIdx + 1] : sprEvolutionResult[nIdx];
        // SetNativeSize shows each result image at its own pixel size, since the images can differ
        // in size.
        img_evoresult.SetNativeSize();
        _timer = 0.0f;
        _maxTimer = 0.25f;
        while (_timer < _maxTimer)
        {
            _evoResultImage.GetComponent<Image>().color = Color.Lerp(col_end, col_start, _timer / _maxTimer);
            yield return null;
            _timer += Time.deltaTime;
        }
        yield return new WaitForSeconds(1.5f);
        CloseEvolution();
        yield return null;
        AfterEvolution();
    }

    /// <summary>
    /// Redraws the tab and reopens the detail panel for the cursor cell so the new state is shown,
    /// then clears bPetEvolutionProc.
    /// </summary>
    private void AfterEvolution()
    {
        SelectPage(nCursor);
        CloseItemDetailPanel();
        OnBtnItemDetailPanel();
        bPetEvolutionProc = false;
    }

    /// <summary>
    /// Re-rolls the critical value of the cursor weapon for a ruby cost by rarity: 4, 9, 15, 22 or
    /// 30. Funds are checked before asking, but rubies are charged inside the confirmation
    /// callback. The new value comes from AppData.SetWeaponCritical for that rarity.
    /// </summary>
    public void ResetWeaponCritical()
    {
        if (cursor != null)
        {
            CollectionContent collect = cursor.GetComponent<CollectionContent>();
            if (collect && collect.nType == (int)ItemData.ItemType.Item_Weapon)
            {
                ItemData data = AppData.GetItemData(collect.nCode);
                int[] cost = { 4, 9, 15, 22, 30 };
                if ((AppData.nRuby - cost[data.nLevel]) >= 0)
                {
                    MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ReCritical_Ask")/*다시뽑기 하시겠습니까?*/, () =>
                    {
                        AppData.nRuby -= cost[data.nLevel];
                        collect.Cell.Critical = AppData.SetWeaponCritical((int)data.nLevel);
                        AppData.Save();
                        RefleshDetail();
                    }, null);
                }
                else
                {
                    SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), null, null, true);
                }
            }
        }
    }

    /// <summary>
    /// Re-rolls a pet's addon steps for 20 stones. The confirmation comes first and the stone check
    /// runs inside it, so a user without stones sees the caution only after confirming. On success
    /// it resets the addons through AppData.InitPetAddon and saves the PetDB binary through the
    /// PetDB object. It then pays the stones, saves and refreshes the detail.
    /// </summary>
    public void ResetAddon()
    {

        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_RePetAddon_Ask")/*돌림판を다시 굴리겠습니까?*/, () =>
        {
            int cost = 20;
            if ((AppData.nRevolutionStone - cost) >= 0)
            {
                CollectionContent collect = cursor.GetComponent<CollectionContent>();
                if (collect && collect.nType == (int)ItemData.ItemType.Item_Pet)
                {
                    ItemData data = AppData.GetItemData(collect.nCode);
                    if (data != null)
                    {
                        PetDB.PetDatas.PetData pet = AppData.liPets[data.strName];
                        if (pet != null)
                        {
                            AppData.InitPetAddon(data.strName);
                            GameObject.Find("PetDB").GetComponent<PetDB>().Save_Bin();
                            AppData.nRevolutionStone -= cost;
                            AppData.Save();
                            RefleshDetail();
                        }
                    }
                }
            }
            else
            {
                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_PetStone_Caution"), null, null, true);
            }
        });
    }
}
