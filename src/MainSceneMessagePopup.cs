/*
 * Confirmation dialog that stores OK and Cancel callbacks, sets the body text and button layout,
 * and shows itself at once. OK runs the OK callback, while Cancel and Close both run the Cancel
 * callback; every button then closes the popup. The stored callbacks stay until the next ShowMsg
 * replaces them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainSceneMessagePopup : Popup {

    public static MainSceneMessagePopup instance;
    public Button Ok;
    public Button Cancel;
    public Text txtBody;
    public bool bDelCancel = false;
    string strText = "";
    System.Action procOk;
    System.Action procCancel;

    // Use this for initialization	
    void Awake()
    {
        instance = this;    // Nhận popup vào instance

        Init(); // Khởi tạo ban đầu Canvas
    }

    public void ShowMsg(string _text, System.Action _ok = null, System.Action _cancel = null, bool _delcancel = false)
    {
        strText = _text;
        procOk = _ok;
        procCancel = _cancel;

        txtBody.text = strText;
        bDelCancel = _delcancel;

        // When _delcancel is true, only OK is visible, centred at x 0. Otherwise OK sits at x 100
        // and Cancel at x -100.
        if (bDelCancel)
        {
            Ok.gameObject.SetActive(true);
            Cancel.gameObject.SetActive(false);
            Ok.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -97);
        }
        else
        {
            Ok.gameObject.SetActive(true);
            Cancel.gameObject.SetActive(true);
            Ok.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(100, -97);
            Cancel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100, -97);
        }


        base.Show();
    }

    public void OnBtnOk()
    {
        // A null callback is skipped, but the popup still closes.
        if (procOk != null)
        {
            procOk();
        }

        Close();
    }

    public void OnBtnCancel()
    {
        if (procCancel != null)
        {
            procCancel();
        }

        Close();
    }

    public void OnBtnClose()
    {
        if (procCancel != null)
        {
            procCancel();
        }

        Close();
    }
}
