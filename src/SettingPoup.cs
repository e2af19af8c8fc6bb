/*
 * Settings panel with two tabs: page 0 holds the push and account controls, and page 1 holds the
 * sound and pad controls. Each handler changes an AppData setting and calls RefleshInfo with the
 * current page. RefleshInfo shows that tab and redraws every control on it from AppData. Show
 * enables the accept and coupon buttons, shows the panel, calls LoadEtc and redraws the last page.
 * Awake also runs Init on the coupon popup so that it starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;

public class SettingPoup : Popup
{
    public static SettingPoup instance;

    public int nPage; // 0:노티  1:볼륨
    /// <summary>
    /// Icons indexed 0 SFX on, 1 SFX off, 2 BGM on and 3 BGM off, as RefleshInfo uses them.
    /// </summary>
    public Sprite[] sprSFXBGM;
    public GameObject[] TabBody;
    /// <summary>
    /// Index 1 goes on the selected tab's button and index 0 on the other.
    /// </summary>
    public Sprite[] sprTab;
    public Sprite[] sprPush;

    public Button[] btnTab;
    public Button[] btnPush;

    public Image imgSFX;
    public Image imgBGM;

    public Button btnSave;
    public Button btnAcpt;
    public Button btnSFX;
    public Button btnBGM;

    public Button btnFixedPad;
    public Button btnMovablePad;
    public Button btnCoupon;

    public Sprite[] sprSocial;

    public Text txtSocialCaution;

    public CouponPopup coupon;

    void Awake()
    {
        instance = this;
        Init();
        coupon.Init();
    }

    public override void Show()
    {
        // Re-enabled on every Show; page 0 of RefleshInfo then hides the accept button again
        // outside the Korean locale.
        btnAcpt.gameObject.SetActive(true);
        btnCoupon.gameObject.SetActive(true);
        btnCoupon.interactable = true;

        base.Show();

        LoadEtc();
        RefleshInfo(nPage);

    }

    public void OnBtnTab(int _tab)
    {
        RefleshInfo( _tab );
    }

    public void SaveEtc()
    {
        // Writes pending PlayerPrefs changes to disk.
        PlayerPrefs.Save();
    }

    public void LoadEtc()
    {   
    }

    #region 설정 이벤트
    /// <summary>
    /// Flips bSFX, has CustomSoundSource apply the SFX volume, then redraws so the icon matches.
    /// </summary>
    public void OnBtnSFX()
    {
        if(AppData.bSFX)
        {
            AppData.bSFX = false;
        }
        else
        {
            AppData.bSFX = true;
        }

        SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshSFXVolum();
        RefleshInfo(nPage);
    }

    public void OnBtnBGM()
    {
        if (AppData.bBGM)
        {
            AppData.bBGM = false;
        }
        else
        {
            AppData.bBGM = true;
        }

        SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshBGMVolum();
        RefleshInfo(nPage);
    }

    public void OnBtnPushOn()
    {
        AppData.bPush = true;
        
        RefleshInfo(nPage);
    }

    public void OnBtnPushOff()
    {
        AppData.bPush = false;
        
        RefleshInfo(nPage);
    }

    /// <summary>
    /// The pad buttons set bMoveVPad directly rather than toggling it, so pressing the active one
    /// changes nothing.
    /// </summary>
    public void OnBtnMovablePad()
    {
        AppData.bMoveVPad = true;

        RefleshInfo(nPage);
    }

    public void OnBtnFixedPad()
    {
        AppData.bMoveVPad = false;
        
        RefleshInfo(nPage);
    }

    /// <summary>
    /// Opens a fixed web page through Application.OpenURL.
    /// </summary>
    public void OnAcceptLink()
    {
        Application.OpenURL("https://community.example/board/20");
    }

    #endregion 설정 이벤트

    /// <summary>
    /// The page is stored even when it is neither 0 nor 1; such a value changes no visible control.
    /// </summary>
    public void RefleshInfo(int _nPage)
    {
        nPage = _nPage;
        if (nPage == 1)
        {
            TabBody[0].SetActive(false);
            TabBody[1].SetActive(true);

            btnTab[0].image.overrideSprite = sprTab[0];
            btnTab[1].image.overrideSprite = sprTab[1];

            if(AppData.bSFX == false)
            {
                // Off states use half-size icons and half-transparent buttons: the SFX icon drops
                // from 70 by 64 to 35 by 32.
                imgSFX.overrideSprite = sprSFXBGM[1];
                imgSFX.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(35, 32);

                btnSFX.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                // The label switches between two fixed strings for off and on.
                btnSFX.gameObject.GetComponentInChildren<Text>().text = "关";

            }
            else
            {
                imgSFX.overrideSprite = sprSFXBGM[0];
                imgSFX.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(70, 64);

                btnSFX.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1f);
                btnSFX.gameObject.GetComponentInChildren<Text>().text = "开";

            }


            if (AppData.bBGM == false)
            {
                imgBGM.overrideSprite = sprSFXBGM[3];
                imgBGM.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(31.5f, 35);

                btnBGM.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                btnBGM.gameObject.GetComponentInChildren<Text>().text = "关";
            }
            else
            {
                imgBGM.overrideSprite = sprSFXBGM[2];
                imgBGM.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(63, 70);

                btnBGM.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1f);
                btnBGM.gameObject.GetComponentInChildren<Text>().text = "开";
            }

            // The selected pad mode is drawn at full opacity and the other at half.
            if (AppData.bMoveVPad)
            {
                btnMovablePad.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1f);
                btnFixedPad.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.5F);
            }
            else if (AppData.bMoveVPad == false)
            {
                btnMovablePad.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                btnFixedPad.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1F);
            }
        }
        else if (nPage == 0)
        {
            TabBody[0].SetActive(true);
            TabBody[1].SetActive(false);

            btnTab[0].image.overrideSprite = sprTab[1];
            btnTab[1].image.overrideSprite = sprTab[0];

            // The pressed sprite sprPush[1] goes on btnPush[0] when push is on and on btnPush[1]
            // when it is off.
            if (AppData.bPush)
            {
                btnPush[0].image.overrideSprite = sprPush[1];
                btnPush[1].image.overrideSprite = sprPush[0];
            }
            else
            {
                btnPush[0].image.overrideSprite = sprPush[0];
                btnPush[1].image.overrideSprite = sprPush[1];
            }

            
            // A login state other than these three leaves the previous label in place.
            if( AppData.eLoginState == AppData.LOGIN_STATE.LOGIN_NONE)
            {
                btnSave.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_SocialConnect_None");
            }
            else if (AppData.eLoginState == AppData.LOGIN_STATE.LOGIN_ANDROID)
            {
                btnSave.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_SocialConnect_AOS");
            }
            else if (AppData.eLoginState == AppData.LOGIN_STATE.LOGIN_IOS)
            {
                btnSave.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_SocialConnect_IOS");
            }

            btnSave.GetComponent<Image>().overrideSprite = sprSocial[0];

            // The caution text is the same for every login state.
            txtSocialCaution.text = LocalizedDiscription.GetDiscript("disc_SocialAOS_Caution");

            // Overrides the activation done in Show: the accept button stays visible only in the
            // Korean locale.
            btnAcpt.gameObject.SetActive(LocalizedDiscription.eType == LocalizedDiscription.Local_Type.Local_Kor);
        }
    }

    public override void Close()
    {
        base.Close(); 
    }

    public void GoTutorial()
    {
        // Both values are stored in AppData before the loading scene is requested.
        AppData.strNextScene = "tutorial";
        AppData.ePrevMainMode = AppData.MAIN_MODE.Main_Lobby;

        // 나올 경우 로비 내 음악을 멈추자,,
        SoundManager.Instance.Stop("bgm_lobi_01");

        // The load is asynchronous, so this method returns before the loading scene appears.
        SceneManager.LoadSceneAsync("loading");
    }
}
