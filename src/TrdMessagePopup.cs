/*
 * A third message box with one or two buttons, kept apart from the other message popups. ShowMsg
 * stores the OK and cancel callbacks, sets the text and button layout, and shows the box. Each
 * button runs its callback, if there is one, before closing. The close button behaves like cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TrdMessagePopup : Popup
{

    /// <summary>
    /// "new" hides the inherited instance, so this field refers only to this popup.
    /// </summary>
    public static new TrdMessagePopup instance;

    public Button Ok;
    public Button Cancel;
    public Text txtBody;
    public bool bDelCancel = false;

    private string strText = "";
    /// <summary>
    /// The callbacks are kept until the next ShowMsg replaces them.
    /// </summary>
    private Action procOk;
    private Action procCancel;

    void Awake()
    {
        instance = this;
        Init();
    }

    public void ShowMsg(string _text, Action _ok = null, Action _cancel = null, bool _delcancel = false)
    {
        strText = _text;
        procOk = _ok;
        procCancel = _cancel;

        txtBody.text = strText;

        bDelCancel = _delcancel;
        if (bDelCancel)
        {
            Ok.gameObject.SetActive(true);
            Cancel.gameObject.SetActive(false);

            // With only one button, OK is centred. With two, OK sits 100 units right and Cancel
            // 100 units left.
            Ok.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -97);
        }
        else
        {
            Ok.gameObject.SetActive(true);
            Cancel.gameObject.SetActive(true);

            Ok.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(100, -97);
            Cancel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100, -97);
        }

        Show();
    }

    public void OnBtnOk()
    {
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
