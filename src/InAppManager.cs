/*
 * Sells in-app products through Unity IAP and applies the in-game reward for each one. Awake
 * publishes the instance and Start calls Init, which registers every product id and starts
 * UnityPurchasing. OnInitialized then stores the store controller and extension provider in static
 * fields and sets bInit, which the price lookups, Buy and ReStorePurchase check first.
 * InitPurchaseCallback must run before any purchase completes, because ProcessPurchase looks up
 * the reward delegate by product id in liBuyFuncs, runs it and records the id in ObscuredPrefs.
 * Each delegate adds currency or items to AppData and saves, then shows its popup only while the
 * lobby is on the shop page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UniRx;

public class InAppManager : MonoBehaviour, IStoreListener
{

    /// <summary>
    /// Set in Awake. The static InitPurchaseCallback and OnInitializeFailed reach the manager
    /// through it, so if a second manager wakes it replaces the first.
    /// </summary>
    public static InAppManager Instance;


    /// <summary>
    /// False until OnInitialized succeeds. OnInitializeFailed resets it, and so does
    /// GetPrice_String when it finds no controller.
    /// </summary>
    private bool bInit = false;
    /// <summary>
    /// Static, so the controller is shared by every instance of the manager. It stays null until
    /// OnInitialized runs.
    /// </summary>
    private static IStoreController StoreCtrl;
    private static IExtensionProvider ExtProv;
    public const string PURCHASE_IDENTIFIER = "com.pelretec.mfxm";

    /// <summary>
    /// Every id here is registered as Consumable. Each one also needs a key in liBuyFuncs, because
    /// ProcessPurchase indexes that dictionary directly by the purchased id.
    /// </summary>
    private readonly List<string> strProducts = new List<string>()
    {
        PURCHASE_IDENTIFIER+".diamond_6",
        PURCHASE_IDENTIFIER+".diamond_30",
        PURCHASE_IDENTIFIER+".diamond_98",
        PURCHASE_IDENTIFIER+".diamond_198",
        PURCHASE_IDENTIFIER+".diamond_328",
        PURCHASE_IDENTIFIER+".diamond_648",
        PURCHASE_IDENTIFIER+".item_68_1",
        PURCHASE_IDENTIFIER+".item_128_1",
        PURCHASE_IDENTIFIER+".item_128_2",
        PURCHASE_IDENTIFIER+".item_30_1",
        PURCHASE_IDENTIFIER+".item_30_2",
        PURCHASE_IDENTIFIER+".item_68_2",
        PURCHASE_IDENTIFIER+".item_1_1",
        PURCHASE_IDENTIFIER+".item_98_1",
        PURCHASE_IDENTIFIER+".item_6_1",
        PURCHASE_IDENTIFIER+".item_18_1",
        PURCHASE_IDENTIFIER+".item_60_1",
    };
    /// <summary>
    /// Empty, so no NonConsumable products are registered. Buy's direct-reward path writes the
    /// "_complete" flag only for ids in this list.
    /// </summary>
    private List<string> strProducts_NC = new List<string>()
    {
    };

    /// <summary>
    /// Keyed by full product id. Dictionary.Add throws on a duplicate key, so InitPurchaseCallback
    /// can fill this only once per instance unless OnDestroy has cleared it in between.
    /// </summary>
    public Dictionary<string, BuyFunc> liBuyFuncs = new Dictionary<string, BuyFunc>();
    /// <summary>
    /// Holds the text of the last initialization failure. OnInitialized clears it.
    /// </summary>
    public string failed_log = "";

    public delegate void BuyFunc();

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        // Runs before the early return, so the manager survives scene loads on every platform and
        // the store callbacks keep a receiver.
        DontDestroyOnLoad(this);

        // On Android the store is never initialized here, so bInit stays false. There Buy can
        // grant only through its bFreeShop path.
        if (bInit || Application.platform == RuntimePlatform.Android)
            return;


        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Starts from an empty product set, so the two loops below alone decide what is
        // registered.
        if(builder.products.Count>0)
            builder.products.Clear();
        foreach (var id in strProducts)
        {
            builder.AddProduct(id, ProductType.Consumable);
        }
        foreach (var id in strProducts_NC)
        {
            builder.AddProduct(id, ProductType.NonConsumable);
        }

        // Initialization is asynchronous. The result comes back through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Only registers the delegates and runs none of them. It uses Instance, so it must be called
    /// after Awake.
    /// </summary>
    public static void InitPurchaseCallback()
    {
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.diamond_6", () =>
        {
            SoundManager.Instance.Play("sfx_jem&stone_buy_01");
            // The six diamond ids grant fixed ruby counts in list order: 60, 315, 1080, 2280, 3980
            // and 8480.
            AppData.nRuby += 60;

            // The grant is saved whatever screen is open. Only the popup depends on the lobby
            // state.
            AppData.Save();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby60_Buy_Complete"));
            }

        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.diamond_30", () =>
        {
            SoundManager.Instance.Play("sfx_jem&stone_buy_01");

            AppData.nRuby += 315;

            AppData.Save();
            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby300_15_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.diamond_98", () =>
        {
            SoundManager.Instance.Play("sfx_jem&stone_buy_01");

            AppData.nRuby += 1080;

            AppData.Save();
            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby980_100_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.diamond_198", () =>
        {
            SoundManager.Instance.Play("sfx_jem&stone_buy_01");

            AppData.nRuby += 2280;

            AppData.Save();
            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby1980_300_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.diamond_328", () =>
        {
            SoundManager.Instance.Play("sfx_jem&stone_buy_01");

            AppData.nRuby += 3980;

            AppData.Save();
            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby3280_700_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.diamond_648", () =>
        {
            SoundManager.Instance.Play("sfx_jem&stone_buy_01");

            AppData.nRuby += 8480;

            AppData.Save();
            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby6480_2000_Buy_Complete"));
            }
        });

        //Package
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_68_1", () =>
        {
            AppData.nCoin += 55000;
            AppData.nRuby += 600;

            // Resets the daily pack offset and state string, and stores the current GameTime as
            // the previous claim date in 24-hour "yyyy-MM-dd HH:mm:ss" form.
            AppData.nDailyPackOffset = 0;
            AppData.strDailyPackState = "1000000000";
            AppData.strDailyPackPrevGetDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            AppData.Save();

            // Unlike the message popup, the shop page switch and refresh run whatever the lobby
            // state, so ShopPopup.instance must exist.
            ShopPopup.instance.OnBtnPage(0);
            ShopPopup.instance.RefleshDailyPackage();

            // Three lines: the completion text, then the coin and ruby amounts filled into format
            // strings. The amounts 55000 and 600 repeat the grant above, so a change to one needs
            // the other changed too.
            string strMessage = LocalizedDiscription.GetDiscript("disc_DailyPack_Buy_Complete") + "\n"
                                   + string.Format(LocalizedDiscription.GetDiscript("disc_Coin_Get"), 55000) + "\n"
                                   + string.Format(LocalizedDiscription.GetDiscript("disc_Ruby_Get"), 600);

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(strMessage);
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_128_1", () =>
        {
            // Queues a post built from the localized title and a reward string, then adds rubies
            // separately.
            AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_ArcSet"),
                                          "25+1/1023+1/9003+100/");
            AppData.nRuby += 500;
            // Needs an active GameObject named "postbox" carrying a PostBox. GameObject.Find
            // returns null otherwise, and GetComponent then throws.
            GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
            AppData.Save();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Legend1Pack_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_128_2", () =>
        {
            AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_DemSet"),
                                          "21+1/1024+1/9002+50");
            AppData.nRuby += 500;
            GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
            AppData.Save();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Legend2Pack_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_6_1", () =>//우와!!!!고액패키지(6)
        {
            AppData.nCoin += 100000;
            AppData.nRuby += 100;
            AppData.nRevolutionStone += 20;
            AppData.nRoon += 10;
            AppData.Save();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_WowPack_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_1_1", () =>
        {
            AppData.nCoin += 50000;
            AppData.nRuby += 50;

            // The three open-package ids set nOpenPackageState to 0, 1 and 2 in turn.
            AppData.nOpenPackageState = 0;
            AppData.Save();

            ShopPopup.instance.OnBtnPage(0);
            ShopPopup.instance.RefleshOpenPackage();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Open1Pack_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_18_1", () =>
        {
            AppData.nCoin += 150000;
            AppData.nRuby += 300;
            AppData.nWeaponCard += 1;
            AppData.nClothCard += 1;

            AppData.nOpenPackageState = 1;
            AppData.Save();

            ShopPopup.instance.OnBtnPage(0);
            ShopPopup.instance.RefleshOpenPackage();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Open2Pack_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_60_1", () =>
        {
            AppData.nCoin += 200000;
            AppData.nRuby += 600;
            AppData.nWeaponCard += 5;
            AppData.nClothCard += 5;

            AppData.nOpenPackageState = 2;

            AppData.Save();

            ShopPopup.instance.OnBtnPage(0);
            // This id refreshes the package page, while the other two open-package ids refresh the
            // open-package view.
            ShopPopup.instance.RefleshPackagePage();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Open3Pack_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_30_1", () =>
        {
            AppData.nCoin += 500000;
            AppData.nRuby += 100;
            AppData.nRevolutionStone += 50;

            AppData.Save();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_CoinPack_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_30_2", () =>
        {
            AppData.nCoin  += 50000;
            AppData.nRuby += 600;
            AppData.nRoon += 50;

            AppData.Save();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_RubyPack_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_68_2", () =>
        {
            AppData.nCoin += 50000;
            AppData.nRuby += 500;
            AppData.nRevolutionStone += 100;

            AppData.Save();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_PetPack_Buy_Complete"));
            }
        });
        Instance.liBuyFuncs.Add($"{PURCHASE_IDENTIFIER}.item_98_1", () =>
        {
            AppData.nRevolutionStone += 80;
            AppData.nPetCard += 1;
            AppData.nCoin += 10000;
            AppData.nRuby += 100;

            AppData.Save();

            if (AppData.eLobbyState == AppData.LOBBY_STATE.Lobby_Shop)
            {

                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_PetWowPack_Buy_Complete"));
            }
        });
    }

    /// <summary>
    /// 통화 얻어오는 함수
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    public string GetCurrency(string _id)
    {
        // Falls back to "元" until the store is initialized or when the id is unknown. For example,
        // "USD" maps to "$", and any code other than KRW, USD or JPY also gets "元".
        if (!bInit)
            return "元";

        Debug.Log(_id);
        Product prod = StoreCtrl?.products?.WithID(_id);
        if (prod == null)
            return "元";

        string CurrencyCode;

        switch (prod.metadata.isoCurrencyCode)
        {
            case "KRW":
                CurrencyCode = "₩";
                break;
            case "USD":
                CurrencyCode = "$";
                break;
            case "JPY":
                CurrencyCode = "￥";
                break;
            default:
                CurrencyCode = "元";
                break;
        }

        return CurrencyCode;
    }

    /// <summary>
    /// 금액얻어오는 함수
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    public string GetPrice(string _id)
    {
        // Returns "0.01" while uninitialized or for an unknown id. Otherwise the decimal
        // localizedPrice becomes a string, so 1.99 gives "1.99".
        if (!bInit)
            return "0.01";

        Debug.Log(_id);
        Product prod = StoreCtrl?.products?.WithID(_id);
        if (prod == null)
            return "0.01";

        return prod.metadata.localizedPrice + "";
    }

    /// <summary>
    /// 금액, 통화까지 문자열반환
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    public string GetPrice_String(string _id)
    {
        // In the Windows editor this always returns "0.01元", even after initialization.
        if (!bInit || Application.platform == RuntimePlatform.WindowsEditor)
            return "0.01元";

        Debug.Log(_id);

        // The three fallbacks tell which step failed: "0원" for no controller, "1원" for no product
        // collection and "2원" for an unknown id. The first case also restarts Init, so a later
        // call can succeed.
        if (StoreCtrl == null)
        {
            bInit = false;
            Init();

            return "0원";
        }

        if (StoreCtrl.products == null)
        {
            return "1원";    
        }

        Product prod = StoreCtrl.products.WithID(_id);
        if (prod == null)
        {
            return "2원";
        }

        string CurrencyCode;

        // Example: KRW with localizedPrice 1200 gives "₩ 1200". JPY has no space after the symbol,
        // and other codes put the price before "元".
        switch (prod.metadata.isoCurrencyCode)
        {
            case "KRW":
                CurrencyCode = string.Format("₩ {0}", prod.metadata.localizedPrice);
                break;
            case "USD":
                CurrencyCode = string.Format("$ {0}", prod.metadata.localizedPrice);
                break;
            case "JPY":
                CurrencyCode = string.Format("￥{0}", prod.metadata.localizedPrice);
                break;
            default:
                CurrencyCode = string.Format("{0} 元", prod.metadata.localizedPrice);
                break;
        }

        return CurrencyCode;
    }

    public void Buy(string _id)
    {

        Debug.Log(_id);

        // On Android with bFreeShop set, the reward delegate runs at once without the store and
        // the method returns. An id with no delegate does nothing.
        if (Application.platform == RuntimePlatform.Android && AppData.bFreeShop == true)
        {
            if (liBuyFuncs.ContainsKey(_id))
            {
                liBuyFuncs[_id]?.Invoke();

                if (strProducts_NC.Contains(_id))
                    ObscuredPrefs.SetBool(_id + "_complete", true);
            }

            return;
        }

        if (!bInit)
            return;

        // An unknown id is ignored silently.
        Product prod = StoreCtrl.products.WithID(_id);
        if (prod == null)
            return;

        // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
        StoreCtrl.InitiatePurchase(prod);
    }

    /// <summary>
    /// 구매 복원. iOS의 경우 필수호출
    /// </summary>
    public void ReStorePurchase()
    {
        if (!bInit)
            return;

        // Restoring runs only on macOS and iPhone players. Restored transactions are delivered
        // through ProcessPurchase, and the callback only reports that the restore finished.
        if (Application.platform == RuntimePlatform.OSXPlayer ||
           Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("RestorePurchases started ...");

            IAppleExtensions apple = ExtProv.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result
                    + ". If no further messages, no purchases available to restore.");

            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// 초기화 성공시 콜백
    /// </summary>
    /// <param name="sc"></param>
    /// <param name="ep"></param>
    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        Debug.Log("OnInitialized : PASS");

        // The controller and provider are stored before bInit is set, so any method that passes
        // the bInit check finds them assigned.
        StoreCtrl = sc;
        ExtProv = ep;
        bInit = true;

        failed_log = "";
    }

    /// <summary>
    /// 초기화 실패시 콜백
    /// </summary>
    /// <param name="reason"></param>
    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        bInit = false;

        Debug.Log("OnInitializeFailed InitializationFailureReason:" + reason);
        failed_log = "OnInitializeFailed InitializationFailureReason:" + reason;

        // Shows the same text that was stored in failed_log.
        SecMessagePopup.instance.ShowMsg(Instance.failed_log);
    }

    /// <summary>
    /// 인앱 결제 성공 시 호출.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        int nSuccess = 1;

        if (nSuccess == 1)
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // If no delegates are registered, nothing is granted, but the result below is still
            // Complete.
            if (liBuyFuncs != null && liBuyFuncs.Count > 0)
            {
                string strId = args.purchasedProduct.definition.id;
                liBuyFuncs[strId].Invoke();

                // Writes the flag under the key id + "_complete", for example
                // "<id>.diamond_6_complete".
                if (strProducts.Contains(strId) ||
                   strProducts_NC.Contains(strId))
                    ObscuredPrefs.SetBool(strId + "_complete", true);

            }
        }

        // Complete tells Unity IAP the purchase is finished, so it is not delivered again and a
        // consumable can be bought again.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// 인앱 결제 실패 시 호출
    /// </summary>
    /// <param name="product"></param>
    /// <param name="failureReason"></param>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific id rather than the definition id.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));

        // Only a user cancellation shows a message. Every other reason is only logged.
        switch(failureReason)
        {
            case PurchaseFailureReason.UserCancelled:
                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Purchase_Cancel"));
                break;
            default:
                break;
        }

    }

    private void OnDestroy()
    {
        // A new instance starts with an empty dictionary and needs InitPurchaseCallback to run
        // again.
        liBuyFuncs.Clear();
    }
}
