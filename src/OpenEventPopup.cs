/*
 * Event notice popup. nState tracks 0 before showing, 1 while shown and 2 after closing, and every
 * Close saves AppData. One button records the current time as the do-not-show day; the other opens
 * a web page. Both then close.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenEventPopup : Popup {

    public static OpenEventPopup instance;
    public int nState;

    // Use this for initialization	
    void Awake()
    {
        instance = this;    // Nhận popup vào instance

        Init(); // Khởi tạo ban đầu Canvas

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
        AppData.Save();

        base.Close();
    }

    public void OnBtnDontViewDay()
    {
        // Set before Close, so the AppData.Save inside Close stores it.
        AppData.DontView_Day = GameTime.Now;
        Close();
    }

    public void OnBtnGoCafe()
    {
        Application.OpenURL("https://community.example/board/23");
        Close();
    }
}
