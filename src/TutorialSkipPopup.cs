/*
 * Asks whether to skip the tutorial. Either button marks the popup as answered, records the choice
 * in AppData.bTutorialSkip, runs the matching optional callback, then closes.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSkipPopup : Popup
{
    public static TutorialSkipPopup instance;
    public int nState = 0;// 0: not clicked, 1: clicked

    public System.Action actSkip = null;
    public System.Action actGo = null;

    void Awake()
    {
        instance = this;
        Init();
    }

    public override void Show()
    {
        // Reset on every show so that nState reflects only the current prompt.
        nState = 0;

        base.Show();
    }


    public void OnBtnOK()
    {
        nState = 1;

        AppData.bTutorialSkip = true;
        if (actSkip != null)
            actSkip();

        Close();
    }

    public void OnBtnCancel()
    {
        nState = 1;

        AppData.bTutorialSkip = false;
        if (actGo != null)
            actGo();

        Close();
    }
}
