/*
 * Runs one shop slot that sells gacha draws of weapons, clothes or pets (nType), paid in the mode
 * nUsing: coins, rubies, summon cards or a rewarded video. ButtonReflesh and OnEnable set the buy
 * button's face and owned state, and Update drives the ad cooldown text. OnBtnBuy checks pet
 * ownership, then either hands a card-payment action and a currency-payment action to the shared
 * GachaMessagePopup, or plays a video that ends in Ad_Rewarded. The paid paths call
 * AfterFailedGet_1 or AfterFailedGet_n to roll item codes, and ActionAfterGetItemCode(s) fill the
 * shared GaChaPopup instance and show it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;
using System;

/// <summary>
/// The GameObject needs a child named btnBuy, with children Text, Image, buy and comp for premium
/// slots and a CanvasGroup for ad slots, because Transform.Find results are used without null
/// checks.
/// </summary>
public class ShopContent : MonoBehaviour
{
    // type
    // 0 : weapon
    // 1 : cloth
    // 2 : pet
    public int nType;
    // using
    // 0 : normalGaCha
    // 1 : primeGaCha
    // 2 : advmove
    // 3 : normalGachaX10
    // 4 : primeGachaX10
    public int nUsing;

    // getting card
    public int nMinType = 0;
    /// <summary>
    /// Bounds passed to GaChaPopup.LetsGaChaBox_Weapon/Cloth and copied to GaChaPopup.nMin/nMax.
    /// Card purchases swap them to 0 and 4 for the draw and restore them afterwards.
    /// </summary>
    public int nMaxType = 4;
    /// <summary>
    /// Prefix for the ownership keys {name}Lv1Pet to {name}Lv3Pet and selector of the pet ID
    /// offset. When it is empty, the pet purchase branches skip.
    /// </summary>
    public string strPetProductName = "";

    // cost
    public ObscuredInt nCost = 1000;

    /// <summary>
    /// Item code that AfterFailedGet_1 returns for pet slots. It is set from ItemData.nPetID plus a
    /// per-pet offset just before the draw. If the product name matches no case, it keeps its
    /// previous value, which is -1 at start.
    /// </summary>
    int nAfterFailed_get_pet = -1;
    void Start()
    {
        ButtonReflesh();
    }

    /// <summary>
    /// Sets the buy button face per mode. Ad slots are left alone. Non-premium slots show nCost.
    /// Premium slots use the named children, so a pet owned at any of three levels shows comp in
    /// place of the price.
    /// </summary>
    public void ButtonReflesh()
    {
        // Update writes the ad slot's label text instead.
        if (nUsing == 2)
            return;

        if (nUsing != 1)
        {
            // GetComponentInChildren returns the first Button and its first Text, so the price
            // label must be the first Text found under that button.
            GetComponentInChildren<Button>().GetComponentInChildren<Text>().text = string.Format("{0}", (int)nCost);
            return;
        }

        if (nUsing == 1 && nType == 2)
        {
            Button btnbuy = gameObject.transform.Find("btnBuy").gameObject.GetComponent<Button>();

            bool bHave = false;
            int LoopV = 0;
            int VLoopCount = 3;
            for (LoopV = 0; LoopV < VLoopCount; ++LoopV)
            {
                // An item state above zero counts as owned. For example, FireDragonLv2Pet at 1
                // stops the loop at the second key.
                if (AppData.GetItemState(string.Format("{0}Lv{1}Pet", strPetProductName, LoopV + 1)) > 0)
                {
                    bHave = true;
                    break;
                }
            }

            if (bHave)
            {
                btnbuy.gameObject.transform.Find("Text").gameObject.SetActive(false);
                btnbuy.gameObject.transform.Find("Image").gameObject.SetActive(false);
                btnbuy.gameObject.transform.Find("buy").gameObject.SetActive(false);
                btnbuy.gameObject.transform.Find("comp").gameObject.SetActive(true);
            }
            else
            {
                btnbuy.gameObject.transform.Find("Text").gameObject.SetActive(true);
                btnbuy.gameObject.transform.Find("Image").gameObject.SetActive(true);
                btnbuy.gameObject.transform.Find("buy").gameObject.SetActive(true);
                btnbuy.gameObject.transform.Find("comp").gameObject.SetActive(false);
                btnbuy.gameObject.transform.Find("Text").gameObject.GetComponent<Text>().text = string.Format("{0}", (int)nCost);
            }
        }
        else if (nUsing == 1 && nType != 2)
        {
            Button btnbuy = gameObject.transform.Find("btnBuy").gameObject.GetComponent<Button>();
            btnbuy.gameObject.transform.Find("Text").gameObject.SetActive(true);
            btnbuy.gameObject.transform.Find("Image").gameObject.SetActive(true);
            btnbuy.gameObject.transform.Find("Text").gameObject.GetComponent<Text>().text = string.Format("{0}", (int)nCost);

        }
    }
    /// <summary>
    /// Runs on every activation, so the premium pet face follows purchases made while the slot was
    /// hidden. For ad slots it re-enables the button that Update may have disabled.
    /// </summary>
    void OnEnable()
    {
        if (nUsing == 2)
        {
            gameObject.transform.Find("btnBuy").gameObject.GetComponent<CanvasGroup>().interactable = true;
            return;
        }

        if (nUsing == 1 && nType == 2)
        {
            Button btnbuy = gameObject.transform.Find("btnBuy").gameObject.GetComponent<Button>();

            bool bHave = false;
            int LoopV = 0;
            int VLoopCount = 3;
            for (LoopV = 0; LoopV < VLoopCount; ++LoopV)
            {
                if (AppData.GetItemState(string.Format("{0}Lv{1}Pet", strPetProductName, LoopV + 1)) > 0)
                {
                    bHave = true;
                    break;
                }
            }

            if (bHave)
            {
                btnbuy.gameObject.transform.Find("Text").gameObject.SetActive(false);
                btnbuy.gameObject.transform.Find("Image").gameObject.SetActive(false);
                btnbuy.gameObject.transform.Find("buy").gameObject.SetActive(false);
                btnbuy.gameObject.transform.Find("comp").gameObject.SetActive(true);
            }
            else
            {
                btnbuy.gameObject.transform.Find("Text").gameObject.SetActive(true);
                btnbuy.gameObject.transform.Find("Image").gameObject.SetActive(true);
                btnbuy.gameObject.transform.Find("buy").gameObject.SetActive(true);
                btnbuy.gameObject.transform.Find("comp").gameObject.SetActive(false);
                btnbuy.gameObject.transform.Find("Text").gameObject.GetComponent<Text>().text = string.Format("{0}", (int)nCost);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Only slots with a timer child are processed, and only ad slots change anything; the
        // lookups run every frame.
        if (gameObject.transform.Find("timer") != null)
        {
            Text textLeftTimer = gameObject.transform.Find("timer").gameObject.GetComponent<Text>();

            CanvasGroup btn = gameObject.transform.Find("btnBuy").gameObject.GetComponent<CanvasGroup>();

            if (nUsing == 2)
            {
                string[] adPrefs = new string[2] { "reward_normal_gacha_weapon", "reward_normal_gacha_cloth" };
                // adPrefs is indexed by nType, so this path expects weapon (0) or cloth (1).
                System.TimeSpan span = CustomADDateUser.Instance.GetSpan(adPrefs[nType]);

                string weaponOrCloth = nType == 0 ? "weapon" : "cloth";
                // Remaining ad draws are kept in ObscuredPrefs under reward_weapon_leave_count or
                // reward_cloth_leave_count. Ad_Rewarded decrements the same key.
                int leftGachaCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("reward_" + weaponOrCloth + "_leave_count");
                textLeftTimer.text = leftGachaCount == 0 ? LocalizedDiscription.GetDiscript("disc_RemainCountOver") : string.Format(LocalizedDiscription.GetDiscript("disc_RemainRewardCount"), leftGachaCount);
                // With no draws left, the button is disabled and the count-over message stays.
                btn.interactable = leftGachaCount > 0;

                if (leftGachaCount == 0)
                {
                    return;
                }

                // No countdown is shown when IsVaild reports the ad usable or the span is zero;
                // the count text and count-based interactable remain.
                if (CustomADDateUser.Instance.IsVaild(adPrefs[nType]) || span.Equals(new System.TimeSpan(0)))
                {
                    return;
                }

                // The cooldown is five minutes minus the span. For example, a span of 3:20 gives
                // 1:40, shown as 00:01:40 with the button disabled. OnBtnBuy uses the same
                // five-minute limit.
                System.TimeSpan calcedSpan = System.TimeSpan.FromMinutes(5) - span;

                // Past five minutes the difference is zero or negative, so the count text is kept
                // and the button stays as set from the count.
                if (calcedSpan.TotalSeconds <= 0)
                {
                    return;
                }

                textLeftTimer.text = string.Format("{0} {1:00}:{2:00}:{3:00}", LocalizedDiscription.GetDiscript("disc_RemainTime"), calcedSpan.Hours, calcedSpan.Minutes, calcedSpan.Seconds);
                btn.interactable = false;
            }
        }
    }

    /// <summary>
    /// Rolls one item code. Weapons and clothes roll through GaChaPopup with the slot range and the
    /// popup's current normOrPrim. Pets return nAfterFailed_get_pet, and any other nType passes -1.
    /// The decrypted int then goes to ActionAfterGetItemCode, which shows the result.
    /// </summary>
    public void AfterFailedGet_1()
    {
        ObscuredInt code = -1;
        if (nType == 0)
        {

            code = GaChaPopup.LetsGaChaBox_Weapon(nMinType, nMaxType, GaChaPopup.instance.normOrPrim);
        }
        else if (nType == 1)
        {
            code = GaChaPopup.LetsGaChaBox_Cloth(nMinType, nMaxType, GaChaPopup.instance.normOrPrim);
        }
        else if (nType == 2)
        {
            code = nAfterFailed_get_pet;
        }

        ActionAfterGetItemCode(code.GetDecrypted());
    }
    /// <summary>
    /// Builds an eleven-entry list for a ten-draw. First come ten rolls in the slot range. The last
    /// roll is then duplicated as a trailing headline entry, and one random index from 0 to 10 is
    /// overwritten with a roll whose min and max are both 3.
    /// </summary>
    public void AfterFailedGet_n()
    {
        List<ObscuredInt> nGotIs = new List<ObscuredInt>();
        for (int i = 0; i < 10; ++i)
        {
            if (nType == 0)
            {
                nGotIs.Add(GaChaPopup.LetsGaChaBox_Weapon(nMinType, nMaxType, GaChaPopup.instance.normOrPrim).GetDecrypted());
            }
            else if (nType == 1)
            {
                nGotIs.Add(GaChaPopup.LetsGaChaBox_Cloth(nMinType, nMaxType, GaChaPopup.instance.normOrPrim).GetDecrypted());
            }
        }

        // Example: rolls c0..c9 become c0..c9,c9. If Random picks 4, index 4 becomes the special
        // roll. ActionAfterGetItemCodes removes the last entry as the headline, leaving ten codes.
        // If Random picks 10, the headline is the special roll and the ten codes are the plain
        // rolls.
        var getValue = (int)nGotIs[nGotIs.Count - 1];
        nGotIs.Add(getValue);
        if (nType == 0)
            nGotIs[UnityEngine.Random.Range(0, nGotIs.Count)] = GaChaPopup.LetsGaChaBox_Weapon(3, 3, GaChaPopup.instance.normOrPrim).GetDecrypted();
        else if (nType == 1)
            nGotIs[UnityEngine.Random.Range(0, nGotIs.Count)] = GaChaPopup.LetsGaChaBox_Cloth(3, 3, GaChaPopup.instance.normOrPrim).GetDecrypted();

        ActionAfterGetItemCodes(nGotIs);
    }

    /// <summary>
    /// Result step for single draws. A null argument rolls again through AfterFailedGet_1, which
    /// calls back here with a code. Otherwise the item's name selects the sprite icon_&lt;name&gt;,
    /// falling back to ShopPopup.tempIcon, and GaChaPopup is filled and shown.
    /// </summary>
    public void ActionAfterGetItemCode(object _arg)
    {
        if (_arg == null)
        {
            AfterFailedGet_1();
        }
        else
        {
            ObscuredInt nNewItemCode = -1;
            string strNewItemName = "";

            nNewItemCode = Convert.ToInt32(_arg);
            strNewItemName = (string)AppData.GetItemData(nNewItemCode).strName;

            Sprite imgIcon = ShopPopup.instance.itemicons.Find((Sprite idx) => { return idx.name.Equals(string.Format("icon_{0}", strNewItemName)); });
            if (nUsing == 0 || nUsing == 3)
                GaChaPopup.instance.SetReButtonSpr(0);
            else
                GaChaPopup.instance.SetReButtonSpr(1);

            ShopPopup.instance.GachaCanvas_Main.SetActive(true);
            ShopPopup.instance.EffectCanvas_Main.SetActive(true);
            // Normal modes 0 and 3 map to 0 and every other mode to 1. AfterFailedGet_1 and
            // AfterFailedGet_n read this value on their next roll.
            GaChaPopup.instance.normOrPrim = (nUsing == 0 || nUsing == 3) ? 0 : 1;
            // procAct is set to this method along with the slot's range, cost and a count of 1, so
            // GaChaPopup holds everything this draw used.
            GaChaPopup.instance.procAct = ActionAfterGetItemCode;
            GaChaPopup.instance.nMin = nMinType;
            GaChaPopup.instance.nMax = nMaxType;
            GaChaPopup.instance.nCost = nCost;
            GaChaPopup.instance.nCount = 1;
            GaChaPopup.instance.strName = strNewItemName;
            GaChaPopup.instance.code = nNewItemCode;
            GaChaPopup.instance.type = nType;
            GaChaPopup.instance.sprIcon = imgIcon == null ? ShopPopup.instance.tempIcon : imgIcon;
            GaChaPopup.instance.Show();
        }
    }
    /// <summary>
    /// Result step for ten-draws; null rolls a fresh list through AfterFailedGet_n. The last entry
    /// of the list becomes the headline code, and the other ten become GaChaPopup.codes with
    /// matching icons.
    /// </summary>
    public void ActionAfterGetItemCodes(object _arg)
    {
        if (_arg == null)
        {
            AfterFailedGet_n();
        }
        else
        {
            ObscuredInt nNewItemCode = -1;
            string strNewItemName = "";

            List<ObscuredInt> listNewItemCodes = _arg as List<ObscuredInt>;
            List<string> liWhat = new List<string>();
            nNewItemCode = listNewItemCodes[listNewItemCodes.Count - 1];
            // RemoveAt changes the caller's list. ToArray copies it after the removal, so codes
            // excludes the headline.
            listNewItemCodes.RemoveAt(listNewItemCodes.Count - 1);
            GaChaPopup.instance.codes = listNewItemCodes.ToArray();
            strNewItemName = (string)AppData.GetItemData(nNewItemCode).strName;

            // sprIcons is cleared first so its indexes line up with codes; a missing icon is
            // replaced in place with tempIcon.
            GaChaPopup.instance.sprIcons.Clear();
            for (int i = 0; i < listNewItemCodes.Count; ++i)
            {
                liWhat.Add((string)AppData.GetItemData(listNewItemCodes[i]).strName);
                GaChaPopup.instance.sprIcons.Add(ShopPopup.instance.itemicons.Find((Sprite s) => { return s.name.Equals(string.Format("icon_{0}", liWhat[i])); }));
                if (GaChaPopup.instance.sprIcons[i] == null)
                    GaChaPopup.instance.sprIcons[i] = ShopPopup.instance.tempIcon;
            }
            Sprite imgIcon = ShopPopup.instance.itemicons.Find((Sprite idx) => { return idx.name.Equals(string.Format("icon_{0}", strNewItemName)); });

            if (nUsing == 0 || nUsing == 3)
                GaChaPopup.instance.SetReButtonSpr(0);
            else
                GaChaPopup.instance.SetReButtonSpr(1);

            ShopPopup.instance.GachaCanvas_Main.SetActive(true);
            ShopPopup.instance.EffectCanvas_Main.SetActive(true);
            GaChaPopup.instance.normOrPrim = (nUsing == 0 || nUsing == 3) ? 0 : 1;
            // Same setup as the single draw, but with this method as procAct and a count of 10.
            GaChaPopup.instance.procAct = ActionAfterGetItemCodes; 
            GaChaPopup.instance.nMin = nMinType;
            GaChaPopup.instance.nMax = nMaxType;
            GaChaPopup.instance.nCost = nCost;
            GaChaPopup.instance.nCount = 10;
            GaChaPopup.instance.strName = strNewItemName;
            GaChaPopup.instance.code = nNewItemCode;
            GaChaPopup.instance.type = nType;
            GaChaPopup.instance.sprIcon = imgIcon == null ? ShopPopup.instance.tempIcon : imgIcon;
            GaChaPopup.instance.Show();
        }
    }

    /// <summary>
    /// Starts a purchase and stops early for a pet slot that is already owned. For other modes it
    /// fills GachaMessagePopup: nCard gets the matching card balance, normOrPrim is set by mode,
    /// and procCard gets the card-payment closure. goRuby holds the currency closure. Neither
    /// closure runs here; both act only when invoked later. Ad slots skip the popup and play a
    /// video.
    /// </summary>
    public void OnBtnBuy()
    {
        if(nType == 2)
        {
            bool bHave = false;
            int LoopV = 0;
            int VLoopCount = 3;
            for (LoopV = 0; LoopV < VLoopCount; ++LoopV)
            {
                if (AppData.GetItemState(string.Format("{0}Lv{1}Pet", strPetProductName, LoopV + 1)) > 0)
                {
                    bHave = true;
                    break;
                }
            }

            if (bHave)
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_HavePet"));
                return;
            }
        }

        string strMsg = "";
        // An nType outside 0 to 2 leaves an empty prompt.
        switch(nType)
        {
            case 0: strMsg = LocalizedDiscription.GetDiscript("disc_BuyWeapon_Ask"); break;
            case 1: strMsg = LocalizedDiscription.GetDiscript("disc_BuyCloth_Ask"); break;
            case 2: strMsg = LocalizedDiscription.GetDiscript("disc_BuyPet_Ask"); break;
        }

        // bCard is set true only inside procCard, and bAD only in Ad_Rewarded.
        GaChaPopup.instance.bAD = false;
        GaChaPopup.instance.bCard = false;

        // Cards consumed: 1 for single modes and for ads, 10 for the ten-draw modes 3 and 4.
        int nCardCost = 1;

        // Premium modes 1 and 4 read the premium card counts, and normal modes 0 and 3 read the
        // normal ones; only premium single has a pet card. normOrPrim follows the same split, with
        // ads counted as premium.
        if(nUsing == 1)
        {
            nCardCost = 1;
            if (nType == 0)
                GachaMessagePopup.instance.nCard = (ObscuredInt)AppData.nWeaponCard;
            else if (nType == 1)
                GachaMessagePopup.instance.nCard = (ObscuredInt)AppData.nClothCard;
            else if (nType == 2)
                GachaMessagePopup.instance.nCard = (ObscuredInt)AppData.nPetCard;
            GaChaPopup.instance.normOrPrim = 1;
        }
        else if (nUsing == 0)
        {
            nCardCost = 1;
            if (nType == 0)
                GachaMessagePopup.instance.nCard = (ObscuredInt)AppData.nWeaponNormalCard;
            else if (nType == 1)
                GachaMessagePopup.instance.nCard = (ObscuredInt)AppData.nClothNormalCard;
            GaChaPopup.instance.normOrPrim = 0;
        }
        else if (nUsing == 3)
        {
            nCardCost = 10;
            if (nType == 0)
                GachaMessagePopup.instance.nCard = (ObscuredInt)AppData.nWeaponNormalCard;
            else if (nType == 1)
                GachaMessagePopup.instance.nCard = (ObscuredInt)AppData.nClothNormalCard;
            GaChaPopup.instance.normOrPrim = 0;
        }
        else if (nUsing == 4)
        {
            nCardCost = 10;
            if (nType == 0)
                GachaMessagePopup.instance.nCard = (ObscuredInt)AppData.nWeaponCard;
            else if (nType == 1)
                GachaMessagePopup.instance.nCard = (ObscuredInt)AppData.nClothCard;
            GaChaPopup.instance.normOrPrim = 1;
        }
        else if (nUsing == 2)
        {
            GaChaPopup.instance.normOrPrim = 1;
        }

        System.Action procCard = () =>
        {
            // The inventory is re-read when this closure runs. goRuby instead uses the list
            // captured when the button was pressed.
            List<UserInventory.Inventory.InventoryCell> cell = ItemStates.Instance.GetDivCell_InventoryList(ItemStates.liInven);

            int nCardRemain = (int)GachaMessagePopup.instance.nCard - nCardCost;
            // Ten-draws need one slot more than the cards spent, the same 11 that goRuby checks.
            // For example, 40 used of 50 plus 11 gives 51, so the full-bag message shows.
            int nInventoryNeed = nCardCost >= 10 ? nCardCost + 1 : nCardCost;
            if (nCardRemain >= 0)
            {
                if (cell.Count + nInventoryNeed > (int)AppData.nInventoryCapacity)
                {
                    SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"));
                    return;
                }

                // The range is swapped to 0..4 for card draws and restored at the end and on the
                // owned-pet return. The full-bag return above happens before the swap, so it needs
                // no restore.
                int nSlotMin = nMinType;
                int nSlotMax = nMaxType;
                nMinType = 0;
                nMaxType = 4;
                GaChaPopup.instance.bCard = true;

                if (nType == 0)
                {
                    if (nUsing == 1 || nUsing == 4)
                        AppData.nWeaponCard = (int)AppData.nWeaponCard - nCardCost;
                    else if (nUsing == 0 || nUsing == 3)
                        AppData.nWeaponNormalCard = (int)AppData.nWeaponNormalCard - nCardCost;

                    // Modes 0 and 1 roll once, and modes 3 and 4 roll ten. Cards are deducted
                    // before the roll.
                    if (nUsing <= 1)
                        AfterFailedGet_1();
                    else if (nUsing >= 3)
                        AfterFailedGet_n();
                }
                else if (nType == 1)
                {
                    if (nUsing == 1 || nUsing == 4)
                        AppData.nClothCard = (int)AppData.nClothCard - nCardCost;
                    else if (nUsing == 0 || nUsing == 3)
                        AppData.nClothNormalCard = (int)AppData.nClothNormalCard - nCardCost;

                    if (nUsing <= 1)
                        AfterFailedGet_1();
                    else if (nUsing >= 3)
                        AfterFailedGet_n();
                }
                else if (nType == 2 && nUsing == 1 && strPetProductName != null && strPetProductName != "")
                {
                    // Pet codes are ItemData.nPetID plus 0, 3, 6 or 9, chosen by product name. The
                    // code is stored before the ownership check and read by AfterFailedGet_1.
                    if (strPetProductName.Equals("FireDragon"))
                        nAfterFailed_get_pet = (int)ItemData.nPetID + 0;
                    else if (strPetProductName.Equals("IceSpirit"))
                        nAfterFailed_get_pet = (int)ItemData.nPetID + 3;
                    else if (strPetProductName.Equals("Fairy"))
                        nAfterFailed_get_pet = (int)ItemData.nPetID + 6;
                    else if (strPetProductName.Equals("GoldPig"))
                        nAfterFailed_get_pet = (int)ItemData.nPetID + 9;

                    // Ownership is checked again before any card is spent, so no card goes to a
                    // pet that is already owned.
                    bool bHave = false;
                    int LoopV = 0;
                    int VLoopCount = 3;
                    for (LoopV = 0; LoopV < VLoopCount; ++LoopV)
                    {
                        if (AppData.GetItemState(string.Format("{0}Lv{1}Pet", strPetProductName, LoopV + 1)) > 0)
                        {
                            bHave = true;
                            break;
                        }
                    }

                    if (bHave)
                    {
                        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_HavePet"));
                        nMinType = nSlotMin;
                        nMaxType = nSlotMax;
                        return;
                    }

                    if (nUsing == 1)
                        AppData.nPetCard = (int)AppData.nPetCard - nCardCost;

                    // The level-1 pet is initialized and PetDB saved before the result shows. An
                    // object named PetDB must exist, because the result of GameObject.Find is used
                    // directly.
                    AppData.InitPetAddon(string.Format("{0}Lv1Pet", strPetProductName));
                    GameObject.Find("PetDB").GetComponent<PetDB>().Save_Bin();
                    AfterFailedGet_1();
                }
                nMinType = nSlotMin;
                nMaxType = nSlotMax;
            } else
            {
                // With too few cards, only the caution shows and nothing is spent.
                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Summon_Caution"));
            }
        };

        // Ad slots clear procCard, so the shared popup keeps no card action from an earlier slot.
        if (nUsing == 2)
        {
            GachaMessagePopup.instance.procCard = null;
        }
        else
        {
            GachaMessagePopup.instance.procCard = procCard;
        }

        // This inventory list is captured now and read later inside goRuby. A single draw needs
        // one free slot, and a ten-draw needs eleven.
        List<UserInventory.Inventory.InventoryCell> reals = ItemStates.Instance.GetDivCell_InventoryList(ItemStates.liInven);
        var goRuby = new System.Action(() =>
        {
            if (nUsing == 0)
            {
                // Example: nCoin 1200 with nCost 1000 leaves 200, so the bag is checked, 1000 is
                // taken and one roll follows. With 900 coins, the coin caution shows instead.
                if ((int)AppData.nCoin - (int)nCost >= 0)
                {
                    if (reals.Count + 1 > (int)AppData.nInventoryCapacity)
                    {
                        SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"));
                        return;
                    }

                    AppData.nCoin = (int)AppData.nCoin - (int)nCost;
                    if (nType == 0)
                    {
                        CustomFlagUser.Instance.Counting("gacha_normal1_weapon");
                        CustomFlagUser.Instance.Counting_Buy("gacha_normal1_weapon");
                        AfterFailedGet_1();
                    }
                    else if (nType == 1)
                    {
                        CustomFlagUser.Instance.Counting("gacha_normal1_dress");
                        CustomFlagUser.Instance.Counting_Buy("gacha_normal1_dress");
                        AfterFailedGet_1();
                    }
                }
                else
                {
                    SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Coin_Caution"));
                }
            }
            else if (nUsing == 1)
            {
                // Premium single deducts rubies inside each type branch, so a pet slot pays only
                // after its ownership recheck passes.
                if ((int)AppData.nRuby - (int)nCost >= 0)
                {
                    if (reals.Count + 1 > (int)AppData.nInventoryCapacity)
                    {
                        SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"));
                        return;
                    }

                    if (nType == 0)
                    {
                        CustomFlagUser.Instance.Counting("gacha_premium1_weapon");
                        CustomFlagUser.Instance.Counting_Buy("gacha_premium1_weapon");
                        AppData.nRuby = (int)AppData.nRuby - (int)nCost;
                        AfterFailedGet_1();
                    }
                    else if (nType == 1)
                    {
                        CustomFlagUser.Instance.Counting("gacha_premium1_dress");
                        CustomFlagUser.Instance.Counting_Buy("gacha_premium1_dress");
                        AppData.nRuby = (int)AppData.nRuby - (int)nCost;
                        AfterFailedGet_1();
                    }
                    else if (nType == 2 && strPetProductName != null && strPetProductName != "")
                    {
                        // Same name-to-code mapping as the card path.
                        if (strPetProductName.Equals("FireDragon"))
                            nAfterFailed_get_pet = (int)ItemData.nPetID + 0;
                        else if (strPetProductName.Equals("IceSpirit"))
                            nAfterFailed_get_pet = (int)ItemData.nPetID + 3;
                        else if (strPetProductName.Equals("Fairy"))
                            nAfterFailed_get_pet = (int)ItemData.nPetID + 6;
                        else if (strPetProductName.Equals("GoldPig"))
                            nAfterFailed_get_pet = (int)ItemData.nPetID + 9;

                        bool bHave = false;
                        int LoopV = 0;
                        int VLoopCount = 3;
                        for (LoopV = 0; LoopV < VLoopCount; ++LoopV)
                        {
                            if (AppData.GetItemState(string.Format("{0}Lv{1}Pet", strPetProductName, LoopV + 1)) > 0)
                            {
                                bHave = true;
                                break;
                            }
                        }

                        if (bHave)
                        {
                            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_HavePet"));
                            return;
                        }

                        // Rubies are taken, the level-1 pet is initialized and PetDB is saved, and
                        // then the pet code is shown.
                        AppData.nRuby = (int)AppData.nRuby - (int)nCost;
                        AppData.InitPetAddon(string.Format("{0}Lv1Pet", strPetProductName));
                        GameObject.Find("PetDB").GetComponent<PetDB>().Save_Bin();
                        AfterFailedGet_1();
                    }
                }
                else
                {
                    SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"));
                }
            }
            else if (nUsing == 3)
            {
                if ((int)AppData.nCoin - (int)nCost >= 0)
                {
                    // Ten-draws require eleven free slots, matching procCard's figure.
                    if (reals.Count + 11 > (int)AppData.nInventoryCapacity)
                    {
                        SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"));
                        return;
                    }

                    AppData.nCoin = (int)AppData.nCoin - (int)nCost;
                    if (nType == 0)
                    {
                        CustomFlagUser.Instance.Counting("gacha_normal10_weapon");
                        CustomFlagUser.Instance.Counting_Buy("gacha_normal10_weapon");
                        AfterFailedGet_n();
                    }
                    else if (nType == 1)
                    {
                        CustomFlagUser.Instance.Counting("gacha_normal10_dress");
                        CustomFlagUser.Instance.Counting_Buy("gacha_normal10_dress");
                        AfterFailedGet_n();
                    }
                }
                else
                {
                    SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Coin_Caution"));
                }
            }
            else if (nUsing == 4)
            {
                if ((int)AppData.nRuby - (int)nCost >= 0)
                {
                    if (reals.Count + 11 > (int)AppData.nInventoryCapacity)
                    {
                        SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"));
                        return;
                    }

                    AppData.nRuby = (int)AppData.nRuby - (int)nCost;
                    if (nType == 0)
                    {
                        CustomFlagUser.Instance.Counting("gacha_premium10_weapon");
                        CustomFlagUser.Instance.Counting_Buy("gacha_premium10_weapon");
                        AfterFailedGet_n();
                    }
                    else if (nType == 1)
                    {
                        CustomFlagUser.Instance.Counting("gacha_premium10_dress");
                        CustomFlagUser.Instance.Counting_Buy("gacha_premium10_dress");
                        AfterFailedGet_n();
                    }
                }
                else
                {
                    SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"));
                }
            }
        });

        // Non-ad modes open the confirmation with goRuby; procCard was already stored on the popup
        // above.
        if (nUsing != 2)
            GachaMessagePopup.instance.ShowMsg(strMsg, goRuby);
        else
        {
            // Ad draws are single draws, so one free slot is required.
            if (reals.Count + 1 > (int)AppData.nInventoryCapacity)
            {
                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"));
                return;
            }

            if (ZYAdAggregate.instance.IsVideoAvaliable("视频"))
            {
                string[] adPrefs = new string[2] { "reward_normal_gacha_weapon", "reward_normal_gacha_cloth" };
                System.TimeSpan span = CustomADDateUser.Instance.GetSpan(adPrefs[nType]);

                // The video plays when IsVaild is true or the span has reached five minutes, the
                // same limit as Update's countdown; otherwise nothing happens. Ad_Rewarded is
                // passed to ShowVideo.
                if (CustomADDateUser.Instance.IsVaild(adPrefs[nType]) || span.TotalMinutes >= 5)
                {
                    ZYAdAggregate.instance.ShowVideo(Ad_Rewarded, null, "视频");
                }
            }
            else
            {
                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"));
            }


        }
    }

    /// <summary>
    /// Reward for an ad slot. For weapon or cloth, it sets bAD, increments the viewadcount archive
    /// parameter and records the view under the key Update reads. It then counts the draw and rolls
    /// one item.
    /// </summary>
    public void Ad_Rewarded()
    {
        if (nType == 0)
        {
            GaChaPopup.instance.bAD = true;
            ArchiveDatas.dicArchiveParams["viewadcount"] += 1;
            CustomADDateUser.Instance.View("reward_normal_gacha_weapon");
            CustomFlagUser.Instance.Counting("ad_gacha_weapon");
            CustomFlagUser.Instance.Counting_Buy("ad_gacha_weapon");
            AfterFailedGet_1();
        }
        else if (nType == 1)
        {
            GaChaPopup.instance.bAD = true;
            ArchiveDatas.dicArchiveParams["viewadcount"] += 1;
            CustomADDateUser.Instance.View("reward_normal_gacha_cloth");
            CustomFlagUser.Instance.Counting("ad_gacha_dress");
            CustomFlagUser.Instance.Counting_Buy("ad_gacha_dress");
            AfterFailedGet_1();
        }

        // The remaining count is decremented for every nType, using cloth's key for anything but
        // 0. For example, 3 becomes 2, and Update shows the count-over message at 0.
        string weaponOrCloth = nType == 0 ? "weapon" : "cloth";
        int leftGachaCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("reward_" + weaponOrCloth + "_leave_count");
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("reward_" + weaponOrCloth + "_leave_count", leftGachaCount - 1);
    }
}
