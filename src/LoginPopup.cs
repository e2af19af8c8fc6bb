/*
 * Login popup. On Show it hides the caution panel and resets the social button icon, then logs in
 * as a guest at once: it stores the login state in ObscuredPrefs and tells the title scene to move
 * on. The caution buttons either store the current login state, close and advance, or just hide
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class LoginPopup : Popup {

    public static LoginPopup instance;
    public Button btnSocial;
    public Sprite[] sprSocialIcon;

    public TitleSceneCtrl title;

    public GameObject Caution;
    public GameObject[] caution_body;

    // Use this for initialization	
    void Awake()
    {
        instance = this;    // Nhận popup vào instance

        Init(); // Khởi tạo ban đầu Canvas
        Caution.SetActive(false);
    }

    public override void Show()
    {
        Caution.SetActive(false);
        btnSocial.image.overrideSprite = sprSocialIcon[0];

        base.Show();

        // Guest login runs on every Show, so the scene advances without any user input.
        OnBtnGuest();
    }

    public void OnBtnSocial()
    {
    }

    public void OnBtnGuest()
    {
        // 즉시 게스트 로그인
        AppData.eLoginState = AppData.LOGIN_STATE.LOGIN_GUEST;
        ObscuredPrefs.SetInt("LoginState", (int)AppData.eLoginState);
        title.NextScene();
    }

    public void OnBtnCautionOk()
    {
        // Saves whatever login state AppData already holds; it does not set one.
        ObscuredPrefs.SetInt("LoginState", (int)AppData.eLoginState);
        Close();
        title.NextScene();
    }

    public void OnBtnCautionCancel()
    {
        Caution.SetActive(false);
    }
}
