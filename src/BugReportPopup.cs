/*
 * Shows a bug-report prompt and tracks its lifecycle in nState: 0 after Awake, 1 after Show and 2
 * after Close, which also saves AppData.
 */
using UnityEngine;

public class BugReportPopup : Popup
{
    public static BugReportPopup instance;


    public int nState; // 0중립 1. 그냥 열기. 창 보여짐. 2. 닫기



    private void Awake()
    {
        instance = this;
        Init();
        nState = 0;

    }

    public override void Show()
    {
        base.Show();
        nState = 1;
    }

    public override void Close()
    {
        nState = 2;
        // Saving here also persists the timestamp set by OnBtnDontViewDay, because that method
        // calls Close.
        AppData.Save();
        base.Close();
    }

    public void OnBtnDontViewDay()
    {
        AppData.DontBugReportView_Day = GameTime.Now;
        Close();
    }

    public void OnBtnGoCafe()
    {
        // The external community page opens first, and then the popup closes and saves.
        Application.OpenURL("https://community.example/board/24");
        Close();
    }
}
