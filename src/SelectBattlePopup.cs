/*
 * Battle select panel that sets AppData.eLobbyState to Lobby_BattleSelect before showing and back
 * to Lobby_Main after hiding.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SelectBattlePopup : Popup
    {
    public static SelectBattlePopup instance;

    void Awake()
    {
        instance = this;
        Init();
    }

    public override void Show()
    {
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_BattleSelect;
        base.Show();
    }

    public override void Close()
    {
        base.Close();
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
    }
}
