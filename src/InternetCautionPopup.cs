using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Closing this popup quits the application, so it is only a warning the player cannot dismiss back
/// into the game.
/// </summary>
public class InternetCautionPopup : Popup {

    public static InternetCautionPopup instance;
    
	// Use this for initialization	
    void Awake()
    {
        instance = this;    // Nhận popup vào instance

        Init(); // Khởi tạo ban đầu Canvas

    }

    public void OnBtnOK()
    {
        Application.Quit();
    }
}
