// The lobby's shop, gacha, collection and pets (jobs L1 to L8), run through the host as a player clicks them.
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Most tests go through the Draw helper: open the shop, pick a page, set nUsing on the slot, buy,
/// confirm, let 3.5 s of frames pass for the draw, then close the result popup. In these tests
/// nUsing 0 pays in coins, 1 in rubies (see the cautions in Checks_Refused) and 3 adds eleven items
/// (L1).
/// </summary>
public class ShopTests
{
    // Opens a shop page and confirms a draw on its first slot set up as given (coin x1 unless nUsing says otherwise).
    static void Draw(GameRun run, int page, int nUsing, string confirm = "OnBtnOk")
    {
        run.Do("click RobySceneCtrl.OnBtnShop");
        run.Do("click ShopPopup.OnBtnPage " + page);
        // nUsing is set on the slot before OnBtnBuy reads it, so it decides both the price and how
        // many items come out.
        run.Do("set ShopContent.nUsing " + nUsing);
        run.Do("click ShopContent.OnBtnBuy");
        run.Do("click GachaMessagePopup." + confirm);
        // The draw plays out over time; the result popup's Ok is pressed only after these frames.
        run.Do("wait 3.5");
        run.Do("click GaChaPopup.Ok");
    }

    /// <summary>
    /// Expected cautions come from the same sheet the popups use, so the comparisons hold in any
    /// language.
    /// </summary>
    static string Caution(string key) => LocalizedDiscription.GetDiscript(key);
    /// <summary>
    /// Picks the first collection cell whose nCode equals id; First throws if the collection shows
    /// none.
    /// </summary>
    static CollectionContent Cell(int id) => Object.FindObjectsOfType<CollectionContent>().First(c => c.nCode == id);

    [Fact]
    public void L1_Gacha()
    {
        var run = GameRun.Lobby();
        AppData.nCoin = 50000;
        AppData.nWeaponNormalCard = 1;
        // Worked coins for this test: the first draw costs 1000 (50000 → 49000), the second
        // another 1000 (48000), the redraw 75% of that, 750 (47250), the eleven-item draw at nCost
        // 10000 (37250), and the card draw costs no coins.
        Draw(run, 2, 0);
        Assert.Equal(49000, (int)AppData.nCoin);
        Assert.Single(ItemStates.liInven);
        // Redraw from the result screen at 75% of the price.
        run.Do("click ShopContent.OnBtnBuy");
        run.Do("click GachaMessagePopup.OnBtnOk");
        run.Do("wait 3.5");
        run.Do("click GaChaPopup.ReGacha");
        run.Do("click SecMessagePopup.OnBtnOk");
        run.Do("wait 3.5");
        Assert.Equal(48000 - 750, (int)AppData.nCoin);
        run.Do("set ShopContent.nCost 10000");
        Draw(run, 2, 3);
        // Three single items (two draws and the redraw's) plus eleven from the multi-draw; the
        // card draw below makes 15.
        Assert.Equal(3 + 11, ItemStates.liInven.Count);
        Draw(run, 2, 0, "OnBtnCard");
        Assert.Equal(0, (int)AppData.nWeaponNormalCard);
        Assert.Equal(37250, (int)AppData.nCoin);
        // Every drawn item is marked owned (state 1) in the item states.
        Assert.All(ItemStates.liInven, c => Assert.Equal(1, AppData.GetItemState(AppData.GetItemData(c.nID).strName)));
        run.Do("quit");

        // Passing the same DataDir skips the story and reads the saved game, so the 15 items and
        // 37250 coins must have been written before the quit.
        GameRun.Lobby(run.DataDir);
        Assert.Equal(15, ItemStates.liInven.Count);
        Assert.Equal(37250, (int)AppData.nCoin);
    }

    [Fact]
    public void L2_AdRewards()
    {
        var run = GameRun.Lobby();
        // Even with Cancel pressed, the draw still yields one item.
        Draw(run, 2, 2, "OnBtnCancel");
        Assert.Single(ItemStates.liInven);
        Assert.Equal(4, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("reward_weapon_leave_count"));
        // Within the 5-minute cooldown the ad does not play again.
        run.Do("click ShopContent.OnBtnBuy");
        Assert.Single(ItemStates.liInven);
        run.Do("click ShopPopup.OnBtnPage 1");
        int ruby = AppData.nRuby;
        run.Do("click ADCoinRuby.OnBtnBuy");
        // The ad pays a random 10 to 50 rubies; pressing again straight away adds nothing.
        Assert.InRange(AppData.nRuby - ruby, 10, 50);
        ruby = AppData.nRuby;
        run.Do("click ADCoinRuby.OnBtnBuy");
        Assert.Equal(ruby, (int)AppData.nRuby);
    }

    [Fact]
    public void L3_BuyPet()
    {
        var run = GameRun.Lobby();
        AppData.nRuby = 1000;
        // A pet costs 300 rubies (1000 → 700) and is both marked owned and placed in the bag under
        // nPetID.
        Draw(run, 3, 1);
        Assert.Equal(700, (int)AppData.nRuby);
        Assert.Equal(1, AppData.GetItemState("FireDragonLv1Pet"));
        Assert.Contains(ItemStates.liInven, c => c.nID == ItemData.nPetID);
        // An owned pet is refused before any charge.
        run.Do("click ShopContent.OnBtnBuy");
        run.Do("wait 0.1");
        Assert.Equal(Caution("disc_HavePet"), MessagePopup.instance.txtBody.text);
        Assert.Equal(700, (int)AppData.nRuby);
        // The GoldPig slot draws its own Lv1 code.
        Object.FindObjectsOfType<ShopContent>().First(s => s.strPetProductName == "GoldPig").OnBtnBuy();
        run.Do("click GachaMessagePopup.OnBtnOk");
        run.Do("wait 3.5");
        Assert.Equal(1, AppData.GetItemState("GoldPigLv1Pet"));
        Assert.Equal(400, (int)AppData.nRuby);
    }

    [Fact]
    public void L4_RubyShop()
    {
        var run = GameRun.Lobby();
        AppData.nRuby = 1000;
        int coin = AppData.nCoin;
        run.Do("click RobySceneCtrl.OnBtnShop");
        run.Do("click ShopPopup.OnBtnPage 1");
        run.Do("click ShopPopup.OnBtnSubTab 1");
        // 100 rubies buy 10000 coins.
        run.Do("click ShopRubyContent.Buy");
        run.Do("click MessagePopup.OnBtnOk");
        Assert.Equal(coin + 10000, (int)AppData.nCoin);
        Assert.Equal(900, (int)AppData.nRuby);
        AppData.nStatusPoint = 2;                           // the stat reset: 3 + 2 spent steps back beside the 2 unspent
        AppData.nStatusAttackPointStep = 3;
        AppData.nStatusHPStep = 2;
        run.Do("click ShopRubyContent[StatusReset].Buy");
        run.Do("click MessagePopup.OnBtnOk");
        Assert.Equal(7, (int)AppData.nStatusPoint);
        Assert.Equal(0, AppData.nStatusAttackPointStep + AppData.nStatusHPStep);
        // The stat reset costs another 100 rubies (900 → 800).
        Assert.Equal(800, (int)AppData.nRuby);
        // The old expiry lies 40 days back, so the new 24 h boost is counted from now rather than
        // added to it, which the 23.9 to 24 h range below checks; it costs 50 rubies (800 → 750).
        AppData.Lobby_Double_Gold_Date = GameTime.Now.AddDays(-40);   // an earlier boost that has run out
        run.Do("click ShopPopup.OnBtnPage 5");
        run.Do("click ShopRubyDoubleContent.Buy");
        run.Do("click MessagePopup.OnBtnOk");
        run.Do("click SecMessagePopup.OnBtnOk");
        Assert.Equal(750, (int)AppData.nRuby);
        Assert.True(AppData.IsDoubleGold());
        Assert.InRange((AppData.Lobby_Double_Gold_Date - GameTime.Now).TotalHours, 23.9, 24);
    }

    [Fact]
    public void L5_RealMoneyPacks()
    {
        var run = GameRun.Lobby();
        int ruby = AppData.nRuby;
        run.Do("click RobySceneCtrl.OnBtnShop");
        run.Do("click ShopPopup.OnBtnPage 1");
        // Without PayNextPurchase the store pays nothing, so the rubies stay as they were.
        run.Do("click ShopIAPContent.Buy");
        Assert.Equal(ruby, (int)AppData.nRuby);
        // no command reaches the billing stand-in, by any member chain
        foreach (string reach in new[] { "set InAppManager.StoreCtrl.payNext true", "set StandInStore.payNext true", "show InAppManager.StoreCtrl",
                                         "click InAppManager.ProcessPurchase null" })
            Assert.StartsWith("error", run.Do(reach));
        run.Do("click ShopIAPContent.Buy");
        Assert.Equal(ruby, (int)AppData.nRuby);
        // Only the next Buy is paid: it credits 60 rubies, while the Buy just before it credited
        // none.
        StandInStore.PayNextPurchase();
        run.Do("click ShopIAPContent.Buy");
        Assert.Equal(ruby + 60, (int)AppData.nRuby);
        run.Do("click ShopPopup.OnBtnPage 0");
        run.Do("wait 0.1");
        var daily = Object.FindObjectOfType<ShopDailyPackageContent>();   // the daily pack's price and tip, each on its label
        Assert.Equal(InAppManager.Instance.GetPrice_String(daily.strProductID), daily.priceStrText.text);
        Assert.Equal(LocalizedDiscription.GetDiscript("disc_Package_Daily2"), daily.txtTip.text);
        run.Do("click ShopOpenPackageContent.Buy");
        // The open package stays at -1 until a paid purchase, which sets it to 0.
        Assert.Equal(-1, (int)AppData.nOpenPackageState);
        StandInStore.PayNextPurchase();
        run.Do("click ShopOpenPackageContent.Buy");
        Assert.Equal(0, (int)AppData.nOpenPackageState);
    }

    [Fact]
    public void L6_Collection()
    {
        var run = GameRun.Lobby();
        AppData.nCoin = 50000;
        AppData.nRuby = 100;
        // Two coin draws leave two items, the first and second cells used below.
        Draw(run, 2, 0);
        Draw(run, 2, 0);
        run.Do("click ShopPopup.Close");
        run.Do("click RobySceneCtrl.OnBtnCollection");
        var first = ItemStates.liInven[0];
        Object.FindObjectsOfType<CollectionContent>().First(c => c.Cell == first).OnBtnSelect();
        run.Do("click CollectionPopup.OnBtnEqOrUnEqInDetail");
        // Equipping stores both the item's id and its index in the bag (0 for the first cell).
        Assert.Equal(first.nID, (int)AppData.nWeapon);
        Assert.Equal(0, (int)AppData.nWeapon_Idx);
        var second = ItemStates.liInven[1];
        int coin = AppData.nCoin;
        Object.FindObjectsOfType<CollectionContent>().First(c => c.Cell == second).OnBtnSelect();
        run.Do("click CollectionPopup.SellInDetail");
        run.Do("click MessagePopup.OnBtnOk");
        // Selling pays the item's listed nPrice and removes it, leaving one item.
        Assert.Equal(coin + AppData.GetItemData(second.nID).nPrice, (int)AppData.nCoin);
        Assert.Single(ItemStates.liInven);
        run.Do("click CollectionPopup.OnBtnAddInventory");
        // Enlarging the bag takes all 100 rubies and sets capacity to 48.
        Assert.Equal(48, (int)AppData.nInventoryCapacity);
        Assert.Equal(0, (int)AppData.nRuby);
    }

    [Fact]
    public void SellMode_EquippedItem_And_PackDetail()
    {
        // The equipped item sold from sell mode leaves the bag (its detail panel is closed then).
        var run = GameRun.Lobby();
        AppData.nCoin = 50000;
        Draw(run, 2, 0);
        run.Do("click ShopPopup.OnBtnPage 0");
        run.Do("click ShopLimitedPackageContent.ViewDetail");
        Assert.True(DetailPackagePopup.instance.gameObject.activeSelf);
        run.Do("click DetailPackagePopup.Close");
        run.Do("click ShopPopup.Close");
        run.Do("click RobySceneCtrl.OnBtnCollection");
        // With a single drawn item in the bag, the first select and equip concern that item; sell
        // mode then selects the same, equipped item.
        run.Do("click CollectionContent.OnBtnSelect");
        run.Do("click CollectionPopup.OnBtnEqOrUnEqInDetail");
        run.Do("click CollectionPopup.CloseItemDetailPanel");
        run.Do("click CollectionPopup.OnBtnSellMode");
        run.Do("click CollectionContent.OnBtnSelect");
        // Pressing sell mode again sells what was selected, after the confirmation.
        run.Do("click CollectionPopup.OnBtnSellMode");
        run.Do("click MessagePopup.OnBtnOk");
        Assert.Empty(ItemStates.liInven);
        // Once the equipped item is gone the weapon falls back to nWeaponID.
        Assert.Equal(ItemData.nWeaponID, (int)AppData.nWeapon);
    }

    [Fact]
    public void L7_UpgradeAndCritical()
    {
        var run = GameRun.Lobby();
        AppData.nCoin = 50000;
        AppData.nRuby = 100;
        run.Do("click RobySceneCtrl.OnBtnShop");
        run.Do("set ShopContent.nMaxType 0");
        Draw(run, 2, 0);
        Draw(run, 2, 0);
        run.Do("click ShopPopup.Close");
        run.Do("click RobySceneCtrl.OnBtnCollection");
        var target = ItemStates.liInven[0];
        Object.FindObjectsOfType<CollectionContent>().First(c => c.Cell == target).OnBtnSelect();
        run.Do("click CollectionPopup.ResetWeaponCritical");
        run.Do("click MessagePopup.OnBtnOk");
        // Resetting the weapon's critical costs 4 rubies (100 → 96).
        Assert.Equal(96, (int)AppData.nRuby);
        run.Do("click CollectionPopup.ShowItemUpgradePopup");
        // In the upgrade popup the second item is picked as the material that is used up.
        Object.FindObjectsOfType<CollectionContent>().First(c => c.Cell == ItemStates.liInven[1]).OnBtnSelect();
        run.Do("click CollectionPopup.OnBtnItemUpgrade");
        run.Do("click MessagePopup.OnBtnOk");
        run.Do("wait 3.5");
        // At +0 the chance is 100%: the copy is used up and the target is +1.
        Assert.Single(ItemStates.liInven);
        Assert.Equal(1, ItemStates.liInven[0].Upgrade);
    }

    [Fact]
    public void L8_Pets()
    {
        var run = GameRun.Lobby();
        AppData.nRuby = 1000;
        AppData.nRevolutionStone = 200;
        // The pet costs 300 rubies; the second copy below arrives by mail, code nPetID with count
        // 1.
        Draw(run, 3, 1);
        run.Do("click ShopPopup.Close");
        run.Do("click AppData.SendPost_LocalToLocal Pet " + (int)ItemData.nPetID + "+1/");   // a second copy, sent by mail
        run.Do("click RobySceneCtrl.OnPostBox");
        PostBoxPopup.instance.contents.GetComponentsInChildren<PostContent>().Single(r => r.post.strBody == "Pet").CheckThis();
        run.Do("click PostBoxPopup.Close");
        run.Do("click RobySceneCtrl.OnBtnCollection");
        Cell(ItemData.nPetID).OnBtnSelect();
        run.Do("click CollectionPopup.OnBtnPetLevelUp");
        Assert.Equal(2, AppData.GetPetInfo("FireDragonLv1Pet").nStep);
        // A level-up costs 1 stone (200 → 199) and raises the step to 2; the addon reset then
        // costs 20 (199 → 179).
        Assert.Equal(199, (int)AppData.nRevolutionStone);
        run.Do("click CollectionPopup.ResetAddon");
        run.Do("click MessagePopup.OnBtnOk");
        Assert.Equal(179, (int)AppData.nRevolutionStone);
        AppData.GetPetInfo("FireDragonLv1Pet").nStep = 10;
        // With the step at 10 and fRevolutionPercents[1] set to 1, the evolution below succeeds in
        // this test, costing 50 stones (179 → 129).
        CollectionPopup.instance.fRevolutionPercents[1] = 1f;
        Object.FindObjectsOfType<CollectionContent>().First(c => c.Cell == ItemStates.liInven[1]).OnBtnSelect();
        run.Do("click CollectionPopup.OnBtnRevolution");
        run.Do("click CollectionPopup.Evolution");
        Assert.Equal(129, (int)AppData.nRevolutionStone);
        Assert.Equal(1, AppData.GetItemState("FireDragonLv2Pet"));
        // The selected copy evolves.
        Assert.Equal(new[] { ItemData.nPetID, ItemData.nPetID + 1 }, ItemStates.liInven.Select(c => c.nID));
    }

    [Fact]
    public void Checks_Refused()
    {
        var run = GameRun.Lobby();
        AppData.nCoin = 0;
        // With 0 coins the draw is refused with the coin caution and no item; with 0 rubies the
        // ruby draw gets the ruby caution.
        Draw(run, 2, 0);
        Assert.Equal(Caution("disc_Coin_Caution"), SecMessagePopup.instance.txtBody.text);
        Assert.Empty(ItemStates.liInven);
        AppData.nRuby = 0;
        Draw(run, 2, 1);
        Assert.Equal(Caution("disc_Ruby_Caution"), SecMessagePopup.instance.txtBody.text);
        // A full bag refuses the draw before the coins are taken.
        AppData.nCoin = 50000;
        // A capacity of 1 takes the first draw (50000 → 49000); the second is refused before
        // paying, so the coins stay 49000.
        AppData.nInventoryCapacity = 1;
        Draw(run, 2, 0);
        Draw(run, 2, 0);
        Assert.Equal(Caution("disc_FullBagpack"), SecMessagePopup.instance.txtBody.text);
        Assert.Single(ItemStates.liInven);
        Assert.Equal(49000, (int)AppData.nCoin);
        // A redraw refused by a full bag is paid once the bag is enlarged for it.
        AppData.nInventoryCapacity = 2;
        AppData.nRuby = 100;
        run.Do("click ShopContent.OnBtnBuy");
        run.Do("click GachaMessagePopup.OnBtnOk");
        run.Do("wait 3.5");
        int coin = AppData.nCoin;
        run.Do("click GaChaPopup.ReGacha");
        run.Do("click SecMessagePopup.OnBtnOk");
        run.Do("click GaChaPopup.AddInven");
        Assert.Equal(coin - 750, (int)AppData.nCoin);
        Assert.Equal(0, (int)AppData.nRuby);
        run.Do("wait 3.5");
        Assert.Equal(3, ItemStates.liInven.Count);
        // Without the rubies the bag can't grow, and nothing is redrawn.
        AppData.nInventoryCapacity = 3;
        coin = AppData.nCoin;
        run.Do("click GaChaPopup.ReGacha");
        run.Do("click SecMessagePopup.OnBtnOk");
        run.Do("click GaChaPopup.AddInven");
        Assert.Equal(coin, (int)AppData.nCoin);
        run.Do("wait 3.5");
        Assert.Equal(3, ItemStates.liInven.Count);
        run.Do("click MessagePopup.OnBtnOk");
        run.Do("click GaChaPopup.Ok");
        // An item at the upgrade cap is refused.
        run.Do("click ShopPopup.Close");
        run.Do("click RobySceneCtrl.OnBtnCollection");
        ItemStates.liInven[0].Upgrade = AppData.nMaxItemUpgradeCount;
        // The original and the material are the same capped item, so the refusal must come from
        // the upgrade cap alone.
        CollectionPopup.instance.cell_UpgradeOri = ItemStates.liInven[0];
        CollectionPopup.instance.cell_add = ItemStates.liInven[0];
        run.Do("click CollectionPopup.OnBtnItemUpgrade");
        run.Do("wait 0.1");
        Assert.Equal(Caution("disc_MaxUpgrade_Caution"), MessagePopup.instance.txtBody.text);
    }
}
