using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the upgrade popup: shows the step of one lobby upgrade (strStep, a key of
/// AppData.dicSteps) and buys the next step with coins. nCosts[step] is the price of going from that
/// step to the next, so its length is the top step: 10, the last index of HPDrink's heal tables.
/// </summary>
public class UpgradeButton : MonoBehaviour
{
    // RunSpeedStep, MPRetentionStep, BlinkCoolStep, GoldStep, RangeStep, HPPotionStep, ReloadStep
    public string strStep = "RunSpeedStep";
    public int[] nCosts = { 500, 1000, 2000, 3000, 5000, 7000, 10000, 15000, 20000, 30000 };

    public Text txtStep;    //단계
    public Text txtCost;    //비용

    public void Init()
    {
        int nStep = GetStep();

        txtStep.text = string.Format("{0}/{1}", nStep, nCosts.Length);
        txtCost.text = nStep < nCosts.Length ? string.Format("{0}", nCosts[nStep]) : "MAX";
    }

    public void OnBtnUpgrade()
    {
        int nStep = GetStep();

        if (nStep >= nCosts.Length)
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_MaxUpgrade_Caution"), null, null, true);
            return;
        }

        // Coins only need to cover the price, as with runes in SkillPopup.SkillLevelup.
        if ((int)AppData.nCoin - nCosts[nStep] < 0)
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Coin_Caution"), null, null, true);
            return;
        }

        AppData.nCoin = (int)AppData.nCoin - nCosts[nStep];
        SetStep(nStep + 1);
        AppData.Save();

        SoundManager.Instance.Play("sfx_stat_up_01");
        Init();
    }

    // dicSteps holds every step under its name (AppData load, the server load and SetStep keep it).
    int GetStep()
    {
        return (int)AppData.dicSteps[strStep];
    }

    /// <summary>
    /// Writes the step to its AppData field and to dicSteps, as the server load does.
    /// </summary>
    void SetStep(int _step)
    {
        switch (strStep)
        {
            case "RunSpeedStep": AppData.nUpgradeRunSpeedStep = _step; break;
            case "MPRetentionStep": AppData.nUpgradeMpRetentionStep = _step; break;
            case "BlinkCoolStep": AppData.nUpgradeBlinkCoolStep = _step; break;
            case "GoldStep": AppData.nUpgradeGoldStep = _step; break;
            case "RangeStep": AppData.nUpgradeRangeStep = _step; break;
            case "HPPotionStep": AppData.nUpgradeHPPotionStep = _step; break;
            case "ReloadStep": AppData.nUpgradeReloadStep = _step; break;
        }

        AppData.dicSteps[strStep] = _step;
    }
}
