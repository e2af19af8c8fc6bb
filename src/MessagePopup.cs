/*
 * Confirmation dialog with the same callbacks and button layout as MainSceneMessagePopup, except
 * that Show is delayed to the end of the frame. ShowMsg stores the text, callbacks and layout,
 * then starts ShowPopupCoroutine on MELNETO.instance rather than on this popup. OK runs the OK
 * callback, while Cancel and Close both run the Cancel callback, and each then closes the popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class MessagePopup : Popup {

    public static MessagePopup instance;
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
		
		// V0.9828 - 메시지 창 표시 조건 수정
		MELNETO.instance.StartCoroutine(ShowPopupCoroutine());
    }
	
	/// <summary>
	/// Waits for the end of the current frame before calling Show. If ShowMsg is called twice in
	/// one frame, the second call has already overwritten text and callbacks before either Show
	/// runs.
	/// </summary>
	IEnumerator ShowPopupCoroutine()
	{
		yield return new WaitForEndOfFrame();
		
		Show();
	}

    public void OnBtnOk()
    {
        if(procOk != null)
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
