/*
 * Switches the lobby into its upgrade state while open and reinitialises each UpgradeButton in
 * btns before showing. After closing it returns the lobby to its main state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradePopup : Popup
{
    public static UpgradePopup instance;
    public GameObject[] btns;

    // Use this for initialization
    void Awake()
    {
        instance = this;
        Init();
    }

    public override void Show()
    {
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Upgrade;

        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].GetComponent<UpgradeButton>().Init();
        }

        base.Show();
    }

    public override void Close()
    {
        base.Close();

        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
    }
}
