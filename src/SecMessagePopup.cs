/*
 * Shared message dialog: ShowMsg sets the text and the optional OK and cancel callbacks, lays out
 * one or two buttons and shows the panel. Each button handler hides the panel and then runs the
 * matching callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class SecMessagePopup : Popup {
    public static SecMessagePopup instance;

    public Button Ok;
    public Button Cancel;

    public Text txtBody;

    string strText = "";

    public bool bDelCancel = false;

    Action procOk = null;
    Action procCancel = null;

    void Awake()
    {
        instance = this;
        Init();
    }
    
    /// <summary>
    /// Each call replaces both callbacks, so a dialog reopened without them drops the earlier ones.
    /// </summary>
    public void ShowMsg(string _text, Action _ok =null, Action _cancel = null, bool _delcancel = false)
    {
        strText = _text;
        procOk = _ok;
        procCancel = _cancel;

        txtBody.text = strText;
        bDelCancel = _delcancel;

        // With _delcancel only OK shows, centered at x 0; otherwise OK sits at x 100 and Cancel at
        // x -100, both at y -97.
        if(bDelCancel)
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

        Show();
    }

    /// <summary>
    /// The callback runs after Close, so a callback that calls ShowMsg again keeps its popup
    /// open.
    /// </summary>
    public void OnBtnOk()
    {
        Action ok = procOk;
        Close();

        if (ok != null)
        {
            ok();
        }
    }

    public void OnBtnCancel()
    {
        Action cancel = procCancel;
        Close();
        if(cancel != null)
        {
            cancel();
        }
    }

    /// <summary>
    /// Closing acts like Cancel and runs the same callback.
    /// </summary>
    public void OnBtnClose()
    {
        Action cancel = procCancel;
        Close();
        if (cancel != null)
        {
            cancel();
        }
    }
    
}
