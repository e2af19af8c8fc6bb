/*
 * Shows an update prompt that either opens the store address held in strStore or quits the app.
 */
using UnityEngine;

public class CheckUpdatePopup : Popup
{
    public string strStore = "";
    public static CheckUpdatePopup instance;
    private void Awake()
    {
        instance = this;
        Init();
    }

    public void OnBtnOK()
    {
        Application.OpenURL(strStore);
    }

    public void OnBtnCancel()
    {
        Application.Quit();
    }

}
