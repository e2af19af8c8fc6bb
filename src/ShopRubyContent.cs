/*
 * Sells an item for rubies from a shop entry. Start writes nCost into the button label, Buy asks
 * for confirmation, and BuyProc runs on confirmation: it checks the balance, then branches on
 * nType to grant coins, pet stones, AppData.nRoon, a stat reset or a nickname change. Each branch
 * records the purchase in CustomFlagUser's two counters.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class ShopRubyContent : MonoBehaviour
{
    public ObscuredInt nCost = 0;
    public int nType = ItemData.nCoinID;
    public ObscuredInt nCount = 0;
    // Start is called before the first frame update
    void Start()
    {
        // This takes the first Text under the first child Button, so the cost label must be that
        // button's text.
        var txt = GetComponentInChildren<Button>().GetComponentInChildren<Text>();
        txt.text = string.Format("{0}", nCost);
    }

    public void Buy()
    {
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AskBuy1"), BuyProc, null, false);
    }

    void BuyProc()
    {
        // The cost is subtracted before comparing, so a cost equal to the balance is allowed. With
        // 10 rubies a cost of 10 passes and 11 fails.
        if (AppData.nRuby - nCost < 0)
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"));
            return;
        } 
        
        if (nType == ItemData.nCoinID)
        {
            AppData.nRuby -= nCost;
            SoundManager.Instance.Play("sfx_gold_buy_01");
            AppData.nCoin += nCount;
            CustomFlagUser.Instance.Counting(string.Format("coin_{0}", nCount));
            CustomFlagUser.Instance.Counting_Buy(string.Format("coin_{0}", nCount));
        }
        else if (nType == ItemData.nPetRStone)
        {
            AppData.nRuby -= nCost;
            SoundManager.Instance.Play("sfx_jem&stone_buy_01");
            AppData.nRevolutionStone += nCount;
            CustomFlagUser.Instance.Counting(string.Format("petstone_{0}", nCount));
            CustomFlagUser.Instance.Counting_Buy(string.Format("petstone_{0}", nCount));
        }
        else if (nType == ItemData.nLoonID)
        {
            AppData.nRuby -= nCost;
            SoundManager.Instance.Play("sfx_jem&stone_buy_01");
            AppData.nRoon += nCount;
            CustomFlagUser.Instance.Counting(string.Format("skill_{0}", nCount));
            CustomFlagUser.Instance.Counting_Buy(string.Format("skill_{0}", nCount));
            AppData.Save();
            // The message key embeds the count. For example, nCount 5 reads
            // disc_SkillLoon5_Buy_Complete, so each sold count needs its own row in the sheet.
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript(string.Format("disc_SkillLoon{0}_Buy_Complete", nCount)));
        }
        else if (nType == ItemData.nStatusPointID)
        {
            // A stat reset refunds every spent step as points, on top of the unspent ones. For
            // example, 3 + 2 + 1 steps give 6 more points. With nothing spent it only warns and
            // charges nothing.
            var nPoint =  AppData.nStatusAttackPointStep + AppData.nStatusCriticalStep + AppData.nStatusHPStep;
            if (nPoint <= 0)
            {
                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Status_Caution"));
            }
            else
            {
                AppData.nRuby -= nCost;
                AppData.nStatusPoint += nPoint;
                AppData.nStatusAttackPointStep = 0;
                AppData.nStatusCriticalStep = 0;
                AppData.nStatusHPStep = 0;
                CustomFlagUser.Instance.Counting("etc_stat_initialize");
                CustomFlagUser.Instance.Counting_Buy("etc_stat_initialize");
                AppData.Save();
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_BuyComplete"));
            }
        }
        else if (nType == ItemData.nNickname)
        {
            // No rubies are taken here. The charge, the nickname taken from the caution popup and
            // the save happen only when procOK runs, and procOK is assigned before the nickname
            // popup is shown.
            NicknameChangeCautionPopup.instance.procOK = () =>
            {
                AppData.nRuby -= nCost;
                AppData.strNickName = NicknameChangeCautionPopup.instance.strNick;
                CustomFlagUser.Instance.Counting("etc_chage_nicname");
                CustomFlagUser.Instance.Counting_Buy("etc_chage_nicname");
                AppData.Save();
                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ChangeNickComplete"));
            };
                
            NicknameChangePopup.instance.Show();
        }

        // Leaves out the three branches that save and show their own message. Coin and stone
        // purchases, and any nType matching no branch, save and report here.
        if (nType != ItemData.nNickname &&
            nType != ItemData.nStatusPointID &&
            nType != ItemData.nLoonID)
        {
            AppData.Save();
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_BuyComplete"));
        }
    }
}
