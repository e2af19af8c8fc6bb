/*
 * Sells a lobby double-gold period for rubies. Buy asks for confirmation, and BuyProc checks the
 * balance, charges, then extends AppData.Lobby_Double_Gold_Date by nDay days, or by one calendar
 * month when nDay is 30. It then closes the Lists panel and saves from the completion message's
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopRubyDoubleContent : MonoBehaviour
{
    public int nDay = 1;
    public int nCost = 0;
    public Text txtPrice;
    public GameObject Lists;

    private void Start()
    {
        txtPrice.text = string.Format("{0}", nCost);
    }

    public void Buy()
    {
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AskBuy1"), () => { BuyProc(); }, null, false);
    }

    public void BuyProc()
    {
        if (AppData.nRuby - nCost < 0)
        {
            // When the balance is short, nothing is charged and the list is closed from the
            // caution message's callback.
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), () =>
            {
                Lists.SetActive(false);
            });
            return;
        }

        AppData.nRuby -= nCost;
        // A boost that has run out (MinValue: never bought) counts from now. A running one is
        // extended from its stored end.
        if (AppData.Lobby_Double_Gold_Date < GameTime.Now)
        {
            AppData.Lobby_Double_Gold_Date = GameTime.Now;
        }

        // Example: a 30 purchase from 31 January ends on the last day of February through
        // AddMonths, whereas AddDays(30) would give 2 March in a non-leap year.
        if (nDay != 30)
        {
            CustomFlagUser.Instance.Counting(string.Format("etc_lobby_double_gold{0}", nDay));
            CustomFlagUser.Instance.Counting_Buy(string.Format("etc_lobby_double_gold{0}", nDay));
            AppData.Lobby_Double_Gold_Date = AppData.Lobby_Double_Gold_Date.AddDays(nDay);
        }
        else
        {
            CustomFlagUser.Instance.Counting(string.Format("etc_lobby_double_gold{0}", 30));
            CustomFlagUser.Instance.Counting_Buy(string.Format("etc_lobby_double_gold{0}", 30));
            AppData.Lobby_Double_Gold_Date = AppData.Lobby_Double_Gold_Date.AddMonths(1);
        }

        Lists.SetActive(false);
        // AppData.Save runs only when the popup invokes this callback, not when the charge is
        // made.
        SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_BuyComplete"), () =>
        {
            AppData.Save();
        });
    }
}
