/*
 * Raises the offline coin cap one tier at a time for rubies. ShowMsg shows the current and next
 * cap and the cost, and remembers the overflow amount it was given. OnBtnOk charges the rubies,
 * raises AppData.nMaxOffGoldCount, moves as much overflow as the new cap allows into
 * OffCoinPopup's payable amount, saves, and refreshes that popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class OffCoinUpgradePopup : Popup {

    /// <summary>
    /// Maps each cap to the next tier; 100000 has no entry.
    /// </summary>
    public Dictionary<int, int> dicNext = new Dictionary<int, int>()
    {
        { 20000, 25000 },
        { 25000, 30000 },
        { 30000, 35000 },
        { 35000, 40000 },
        { 40000, 50000 },
        { 50000, 60000 },
        { 60000, 70000 },
        { 70000, 80000 },
        { 80000, 90000 },
        { 90000, 100000 },
    };

    /// <summary>
    /// Ruby cost to upgrade from each cap; 100000 maps to -1 and has no next tier.
    /// </summary>
    public Dictionary<int, int> dicCost = new Dictionary<int, int>()
    {
        { 20000, 50 },
        { 25000, 50 },
        { 30000, 50 },
        { 35000, 50 },

        { 40000, 100 },
        { 50000, 100 },
        { 60000, 100 },
        { 70000, 100 },

        { 80000, 200 },
        { 90000, 200 },

        { 100000, -1 },
    };
    public static OffCoinUpgradePopup instance;

    public Text txtBody;
    public Text txtCost;

    int nGet;

    // Use this for initialization	
    void Awake()
    {
        instance = this;    // Nhận popup vào instance
        Init(); // Khởi tạo ban đầu Canvas
    }

    public void ShowMsg(int _coin)
    {
        // Below 100000 the current cap must be a key in both tables, or the lookup throws
        // KeyNotFoundException. At 100000 the texts are cleared.
        if (AppData.nMaxOffGoldCount < 100000)
        {
            nGet = _coin;

            int nFrom = AppData.nMaxOffGoldCount;
            int nTo = dicNext[nFrom];
            txtBody.text = string.Format("{0} > {1}", nFrom, nTo);
            txtCost.text = string.Format("{0}", dicCost[nFrom]);
        }
        else
        {
            txtBody.text = "";
            txtCost.text = "";
        }

        Show();
    }

    public void OnBtnOk()
    {
        int nFrom = AppData.nMaxOffGoldCount;
        int nTo = dicNext[nFrom];
        int cost = dicCost[nFrom];
        
        
        // Requires cost <= rubies. Otherwise it shows a caution and closes without changing
        // anything.
        if (AppData.nRuby - cost >= 0)
        {
            int get = 0;
            int cur = nGet;

            AppData.nRuby -= cost;
            AppData.nMaxOffGoldCount = nTo;

            // Example: the cap is raised to 25000, nGetCoin is 20000 and nGet is 8000. The sum of
            // 28000 reaches the cap, so get = 3000 stays as overflow and cur = 5000 is added,
            // leaving nGetCoin 25000 and nOverCoin 3000. Below the new cap, all of nGet moves and
            // the overflow becomes 0.
            if (OffCoinPopup.instance.nGetCoin + nGet >= AppData.nMaxOffGoldCount)
            {
                get = (OffCoinPopup.instance.nGetCoin + nGet) - AppData.nMaxOffGoldCount;
                cur = nGet - get;
            }

            OffCoinPopup.instance.nGetCoin += cur;
            OffCoinPopup.instance.nOverCoin = get;

            AppData.Save();
            OffCoinPopup.instance.Reflesh();

            Close();
        }
        else
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"),null,null, true);

            Close();
        }
    }
}
