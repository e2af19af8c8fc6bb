/*
 * Result dialog for nickname creation with three layouts chosen by nState: 0 for a nickname that
 * failed the checks, 1 to confirm strNick with OK and retry buttons, 2 for a duplicate. Show picks
 * the localized title, positions and visible buttons for the state, and in story mode also sets
 * procOK to call the story scene's login. OK closes this popup; only in state 1 does it also close
 * NicknamePopup and then run procOK. NicknamePopup sets nState and strNick before calling Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class NicknameCautionPopup : Popup {

    public static NicknameCautionPopup instance;
    public Text txtTitle;
    public Text txtBody;
    public Button btnOK;
    public Button btnRe;
    public System.Action procOK;
    public string strNick = "";

    public int nState;

    // Use this for initialization	
    void Awake()
    {
        instance = this;    // Nhận popup vào instance

        Init(); // Khởi tạo ban đầu Canvas

    }

    public override void Show()
    {
        base.Show();

        // Any value other than 0, 1 or 2 leaves the layout from the previous Show as it was.
        switch(nState)
        {
            case 0:
                {
                    txtTitle.text = LocalizedDiscription.GetDiscript("disc_NickCaution");
                    txtTitle.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20);

                    txtBody.gameObject.SetActive(false);

                    btnOK.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -74f);
                    btnRe.gameObject.SetActive(false);
                }
                break;
            case 1:
                {
                    txtTitle.text = LocalizedDiscription.GetDiscript("disc_NickCreateCaution");
                    txtTitle.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 82);

                    txtBody.gameObject.SetActive(true);
                    txtBody.text = strNick;

                    btnOK.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(115, -74);
                    btnRe.gameObject.SetActive(true);
                    btnRe.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-115, -74);
                }
                break;
            case 2:
                {
                    txtTitle.text = LocalizedDiscription.GetDiscript("disc_DuplicateNickCaution");
                    txtTitle.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 20);

                    txtBody.gameObject.SetActive(false);

                    btnOK.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -74f);
                    btnRe.gameObject.SetActive(false);
                }
                break;
        }

        // In story mode procOK is replaced on every Show by a call on the "StoryScene" object; in
        // other modes it keeps whatever value it had.
        if(AppData.eMainMode == AppData.MAIN_MODE.Main_Story)
        {
            instance.procOK = delegate () {
                GameObject.Find("StoryScene").GetComponent<StorySceneCtrl>().OnBtnLogin();
            };
        }
    }

    public void OnBtnOk()
    {
        // Only a confirmed nickname closes the input popup; states 0 and 2 return to it for
        // another try.
        if(nState == 1)
        {
            NicknamePopup.instance.Close();
        }

        instance.Close();
        
        // procOK runs only after both popups have been closed.
        if (nState == 1)
        {
            if (procOK != null)
            {
                procOK();
            }
        }
    }
}
