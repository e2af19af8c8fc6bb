/*
 * Result dialog for nickname changes with three layouts chosen by nState: 0 for a nickname that
 * failed the checks, 1 to confirm strNick with OK and retry buttons, 2 for a duplicate. Show
 * arranges the title, body and buttons for the state, then calls base.Show. OK closes this popup;
 * in state 1 it also closes NicknameChangePopup and then runs procOK. procOK is never set here, so
 * whoever opens the popup must provide it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NicknameChangeCautionPopup : Popup {

    public static NicknameChangeCautionPopup instance;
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
        // The layout is set before base.Show. Any value other than 0, 1 or 2 keeps the previous
        // layout.
        switch (nState)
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
                    txtTitle.text = LocalizedDiscription.GetDiscript("disc_NickChangeCaution");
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

        base.Show();
    }

    public void OnBtnOk()
    {
        // Only a confirmed nickname closes the change popup; other states leave it open for
        // another try.
        if (nState == 1)
        {
            NicknameChangePopup.instance.Close();
        }

        instance.Close();

        // procOK runs after both popups have closed, and only in state 1.
        if (nState == 1)
        {
            if (procOK != null)
            {
                procOK();
            }
        }
    }
}
