/*
 * Shows a terms popup with two checkboxes that the player toggles. Each toggle redraws the check
 * marks, and once both are on, the acceptance is stored and saved in AppData, the popup closes and
 * the title scene starts its text animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class AcceptPoup : Popup
{
    public static AcceptPoup instance;

    public Image imgUseCheck;
    public Image imgInfoCheck;

    public TitleSceneCtrl title;

    private bool bUseAcpt;
    private bool bInfoAcpt;


    private void Awake()
    {
        instance = this;
        Init();

    }

    public override void Show()
    {
        Reflesh();
        base.Show();
    }

    public void Reflesh()
    {
        imgUseCheck.gameObject.SetActive(bUseAcpt);
        imgInfoCheck.gameObject.SetActive(bInfoAcpt);

        // Both flags start false and change only through the toggle methods, so this branch runs
        // on the click that turns on the second box, not on the first Show.
        if(bUseAcpt && bInfoAcpt)
        {
            AppData.bCheckAccepts = true;
            AppData.SaveCheckAccept();
            Close();
            

            title.StartTextAnim();
            
        }
    }

    public void UseAcptCheck()
    {
        if(!bUseAcpt)
        {
            bUseAcpt = true;
        }
        else
        {
            bUseAcpt = false;
        }

        Reflesh();
    }

    public void InfoAcptCheck()
    {
        if (!bInfoAcpt)
        {
            bInfoAcpt = true;
        }
        else
        {
            bInfoAcpt = false;
        }
        Reflesh();
    }


}
