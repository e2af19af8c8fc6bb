/*
 * Shows coins earned while the game was offline, capped at AppData.nMaxOffGoldCount. ShowCoin
 * stores the payable amount and the overflow, refreshes the texts and shows the popup. Close pays
 * nGetCoin, clears the offline counter, records the current time and saves. The video button can
 * grant nGetCoin again, and the upgrade button passes the overflow to OffCoinUpgradePopup, which
 * later moves part of it into nGetCoin and calls Reflesh.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class OffCoinPopup : Popup {

    public static OffCoinPopup instance;

    public Button upgradeButton;

    public Text txtCoin;
    public Text txtMax;
    public Text txtCaution;

    /// <summary>
    /// 0 before the popup is ever shown, 1 while shown, 2 after Close.
    /// </summary>
    public int nState;
    public int nGetCoin;
    public int nOverCoin;

    // Use this for initialization	
    void Awake()
    {
        instance = this;    // Nhận popup vào instance
        nState = 0;
        Init(); // Khởi tạo ban đầu Canvas
    }

    public void ShowCoin(int _coin , int _over)
    {
        nState = 1;

        nGetCoin = _coin;
        nOverCoin = _over;

        Reflesh();

        Show();
    }

    public void Reflesh()
    {
        // Displays min(nGetCoin + nOverCoin, cap). Example: 18000 + 5000 with a cap of 20000 shows
        // "20000" and "/ 20000", but only nGetCoin is paid.
        txtCoin.text = string.Format("{0}", Mathf.Min(nGetCoin + nOverCoin, AppData.nMaxOffGoldCount));
        txtMax.text = string.Format("/ {0}", AppData.nMaxOffGoldCount);

        string str = string.Format(LocalizedDiscription.GetDiscript("disc_OffGold_Caution"), AppData.nMaxOffGoldCount.GetDecrypted());

        txtCaution.text = str;

        // Hides the upgrade button once the cap reaches 100000, the last tier in
        // OffCoinUpgradePopup.
        upgradeButton.gameObject.SetActive(AppData.nMaxOffGoldCount < 100000);
    }

    public override void Close()
    {
        nState = 2;
        // Pays nGetCoin only; any overflow still in nOverCoin is not paid.
        AppData.nCoin += nGetCoin;
        AppData.nCurrOffGoldCount = 0;
        AppData.SaveLastedTime(GameTime.Now);
        AppData.Save();

        base.Close();
    }

    public void DoubleCoinPlayVideos()
    {
        // If no video is available, a notice is shown instead. In either case Close below runs at
        // once and pays the base amount.
        if (PrileTor.instance.IsVideoAvaliable("视频"))
        {
            PrileTor.instance.ShowVideo(delegate ()
            {
                // The video callback adds nGetCoin a second time, separately from the payment made
                // in Close.
                MessagePopup.instance.ShowMsg(string.Format(LocalizedDiscription.GetDiscript("disc_OffGold_Double_Complete"), nGetCoin), null, null, false);
                AppData.nCoin += nGetCoin;
            },
            null,
            "视频");
        }
        else
        {
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"), null, null, true);
        }

        Close();
    }

	public void OnOffUpgrade()
    {
        OffCoinUpgradePopup.instance.ShowMsg(nOverCoin);
    }
}
