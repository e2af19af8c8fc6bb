/*
 * Shows the player's nickname, unspent status points and three stat steps, and lets the player
 * spend one point at a time on attack, critical or HP. Each spend checks the balance, moves one
 * point from nStatusPoint to a step, logs counters, saves AppData and redraws the summary texts
 * and the detail panel. The nickname and reset buttons close this popup, open page 5 of ShopPopup,
 * then invoke the matching button's onClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserInfomationPopup : Popup
{
    public static UserInfomationPopup instance;

    public Sprite[] sprTier,sprTro;
    public GameObject UserStatusPanel;

    public GameObject UserInfoDetailPanel;

    public Text txtNick,txtHaveSP, txtAP, txtCP, txtHP;

    public Button btnChangeNick, btnResetStat;

    void Awake()
    {
        instance = this;
        Init();
    }

    public override void Show()
    {
        base.Show();

        Reflesh();
    }

    /// <summary>
    /// Redraws the summary texts from AppData and then the detail panel. Show calls it after
    /// base.Show, so the panel is refilled each time it opens.
    /// </summary>
    public void Reflesh()
    {
        string[] strTier = {
            LocalizedDiscription.GetDiscript("disc_Tier_1"),
            LocalizedDiscription.GetDiscript("disc_Tier_2"),
            LocalizedDiscription.GetDiscript("disc_Tier_3"),
            LocalizedDiscription.GetDiscript("disc_Tier_4"),
            LocalizedDiscription.GetDiscript("disc_Tier_5"),
            LocalizedDiscription.GetDiscript("disc_Tier_6"),
            LocalizedDiscription.GetDiscript("disc_Tier_7"),
            LocalizedDiscription.GetDiscript("disc_Tier_8") };

        txtNick.text = string.Format("{0}", AppData.strNickName);
        txtHaveSP.text = string.Format("{0} : {1}", LocalizedDiscription.GetDiscript("disc_HaveStatus"), AppData.nStatusPoint);
        txtAP.text = string.Format("{0}", AppData.nStatusAttackPointStep);
        txtCP.text = string.Format("{0}", AppData.nStatusCriticalStep);
        txtHP.text = string.Format("{0}", AppData.nStatusHPStep);

        RefleshDetail();
    }


    public void RefleshDetail()
    {
        // The detail panel must have a child named txtBody.
        Text txtDetail = UserInfoDetailPanel.transform.Find("txtBody").gameObject.GetComponent<Text>();
        float fAP = 0;
        float fCP = 0, fHP = 0;

        object[] retValue = AppData.GetPlayerStatus();
        fAP = (float)(Convert.ToDouble(retValue[0]));
        fCP = (float)(Convert.ToDouble(retValue[1]));
        fHP = (float)(Convert.ToDouble(retValue[2]));


        // Attack and HP are rounded to whole numbers, while critical keeps one decimal and gets a
        // percent sign, e.g. 12.34 shows as 12.3%.
        txtDetail.text = string.Format("{0} : {1:0}\n{2} : {3:0.0}%\n{4} : {5:0}"
            , LocalizedDiscription.GetDiscript("disc_Attack"), fAP, LocalizedDiscription.GetDiscript("disc_Critical"), fCP, LocalizedDiscription.GetDiscript("disc_HP"), fHP);
    }

    public void RefleshAfterStatusUP()
    {
        Reflesh();
    }

    public void OnUpAPStep()
    {
        // Spending is refused at zero or below, so this path cannot drive the balance negative.
        if (AppData.nStatusPoint <= 0)
            return;

        AppData.nStatusPoint--;
        AppData.nStatusAttackPointStep++;

        SoundManager.Instance.Play("sfx_stat_up_01");

        CustomFlagUser.Instance.Counting("stat_point_str");
        CustomFlagUser.Instance.Counting_Retention("stat_point_str");

        // Saved before redrawing so the stored data matches the numbers just shown.
        AppData.Save();
        RefleshAfterStatusUP();
    }

    public void OnUpCPStep()
    {
        if (AppData.nStatusPoint <= 0)
            return;

        AppData.nStatusPoint--;
        AppData.nStatusCriticalStep++;

        CustomFlagUser.Instance.Counting("stat_point_critical");
        CustomFlagUser.Instance.Counting_Retention("stat_point_critical");

        AppData.Save();
        RefleshAfterStatusUP();
    }

    public void OnUpHPStep()
    {
        if (AppData.nStatusPoint <= 0)
            return;

        AppData.nStatusPoint--;
        AppData.nStatusHPStep++;

        CustomFlagUser.Instance.Counting("stat_point_hp");
        CustomFlagUser.Instance.Counting_Retention("stat_point_hp");

        AppData.Save();
        RefleshAfterStatusUP();
    }

    public void OnBtnChangeNick()
    {
        instance.Close();

        ShopPopup.instance.Show();
        ShopPopup.instance.OnBtnPage(5);

        btnChangeNick.onClick.Invoke();
    }

    public void OnBtnResetStatus()
    {
        // With no steps spent there is nothing to reset, so a caution message is shown instead of
        // opening the shop.
        if (AppData.nStatusAttackPointStep + AppData.nStatusCriticalStep + AppData.nStatusHPStep <= 0)
        {
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Status_Caution"), null);
            return;
        }


        instance.Close();

        ShopPopup.instance.Show();
        ShopPopup.instance.OnBtnPage(5);
        btnResetStat.onClick.Invoke();
    }

    public override void Close()
    {
        base.Close();
    }
}
