/*
 * Routes each Escape key press, which Unity also raises for the Android back button, to a single
 * close action chosen by the global mode and lobby state held in AppData. In the lobby, each state
 * checks its open layers from the top down. It closes only the first one it finds, so one press
 * removes one layer. When no layer is open, the state's main popup closes, or from the ready lobby
 * the lobby scene's quit handler runs. In battle and both day-dungeon modes the press toggles the
 * pause popup instead.
 */
using UnityEngine;

public class AndroidBackButtonCtrl : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Without this, loading another scene would destroy the object and Escape would go
        // unhandled in the next scene.
        GameObject.DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        // GetKeyDown is true only on the frame the key goes down, so holding the key closes one
        // layer rather than one per frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // States not listed in the switch below, and main modes other than lobby, battle and
            // the two day-dungeon modes, ignore the press.
            if (AppData.eMainMode == AppData.MAIN_MODE.Main_Lobby)
            {

                switch (AppData.eLobbyState)
                {
                    // The secondary message popup is checked before the ordinary one, then the
                    // lobby's own popups. The first enabled one closes and the method returns, so
                    // nothing beneath it changes in the same press.
                    case AppData.LOBBY_STATE.Lobby_Ready:
                        
                        // Each popup's static instance is dereferenced directly, so every
                        // singleton checked here must already be set when Escape is pressed in
                        // this state.
                        if (SecMessagePopup.instance.bEnable == true)
                        {
                             SecMessagePopup.instance.OnBtnClose();
                            return;
                        }

                        if (MessagePopup.instance.bEnable == true)
                        {
                            MessagePopup.instance.OnBtnClose();
                            return;
                        }

                        if (OpenEventPopup.instance.bEnable == true)
                        {
                            OpenEventPopup.instance.Close();
                            return;
                        }

                        if (SpecialDateCheckPopup.instance.bEnable == true)
                        {
                            SpecialDateCheckPopup.instance.OnBtnClose();
                            return;
                        }

                        if (OffCoinUpgradePopup.instance.bEnable == true)
                        {
                            OffCoinUpgradePopup.instance.Close();
                            return;
                        }

                        if (OffCoinPopup.instance.bEnable == true)
                        {
                            OffCoinPopup.instance.Close();
                            return;
                        }

                        if (PostBoxPopup.instance.bEnable == true)
                        {
                            PostBoxPopup.instance.Close();
                            return;
                        }

                        if (SettingPoup.instance.bEnable == true)
                        {
                            SettingPoup.instance.Close();
                            return;
                        }

                        if (DateCheckPopup.instance.bEnable == true)
                        {
                            DateCheckPopup.instance.OnBtnClose();
                            return;
                        }

                        if (UserInfomationPopup.instance.bEnable == true)
                        {
                            UserInfomationPopup.instance.Close();
                            return;
                        }

                        // Reached only with no lobby popup open. The scene object must be named
                        // exactly RobyScene and carry a RobySceneCtrl.
                        GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>().OnBtnQuit();

                        break;

                    case AppData.LOBBY_STATE.Lobby_Shop:
                        // While the gacha canvas is showing, Escape does nothing in the shop.
                        if (ShopPopup.instance.GachaCanvas_Main.activeSelf == false)
                        {

                            if (SecMessagePopup.instance.bEnable == true)
                            {
                                SecMessagePopup.instance.OnBtnClose();
                                return;
                            }

                            if (MessagePopup.instance.bEnable == true)
                            {
                                MessagePopup.instance.OnBtnClose();
                                return;
                            }

                            if (DetailPackagePopup.instance.bEnable == true)
                            {
                                DetailPackagePopup.instance.Close();
                                return;
                            }

                            // PerPopup is a child found by name under the shop. It is hidden
                            // directly rather than through a close method.
                            if(ShopPopup.instance.transform.Find("PerPopup").gameObject.activeSelf == true)
                            {
                                ShopPopup.instance.transform.Find("PerPopup").gameObject.SetActive(false);
                                return;
                            }

                            // Only reached when no message, package-detail or PerPopup layer is
                            // open.
                            ShopPopup.instance.Close();
                        }
                        break;

                    case AppData.LOBBY_STATE.Lobby_Upgrade:
                        
                        if (SecMessagePopup.instance.bEnable == true)
                        {
                            SecMessagePopup.instance.OnBtnClose();
                            return;
                        }

                        if (MessagePopup.instance.bEnable == true)
                        {
                            MessagePopup.instance.OnBtnClose();
                            return;
                        }

                        // The upgrade screen has no inner layers checked here, so after the two
                        // message popups it closes outright.
                        UpgradePopup.instance.Close();
                        break;

                    case AppData.LOBBY_STATE.Lobby_Collection:
                        // While an item upgrade, pet upgrade or pet evolution flag is set, Escape
                        // is ignored and the collection screen stays open until the flag clears.
                        if(CollectionPopup.instance.bItemUpgradeProc == false && CollectionPopup.instance.bPetUpgradeProc == false && CollectionPopup.instance.bPetEvolutionProc == false)
                        {

                            if (SecMessagePopup.instance.bEnable == true)
                            {
                                SecMessagePopup.instance.OnBtnClose();
                                return;
                            }

                            if (MessagePopup.instance.bEnable == true)
                            {
                                MessagePopup.instance.OnBtnClose();
                                return;
                            }


                            // The criticaltip and pettip children are found by name and hidden
                            // directly. They are checked before the inventory-upgrade, detail and
                            // item-upgrade panels.
                            if (CollectionPopup.instance.transform.Find("criticaltip").gameObject.activeSelf == true)
                            {
                                CollectionPopup.instance.transform.Find("criticaltip").gameObject.SetActive(false);
                                return;
                            }


                            if (CollectionPopup.instance.transform.Find("pettip").gameObject.activeSelf == true)
                            {
                                CollectionPopup.instance.transform.Find("pettip").gameObject.SetActive(false);
                                return;
                            }



                            if (CollectionPopup.instance.invenuppanel.activeSelf == true)
                            {
                                CollectionPopup.instance.CloseInvenUpPanel();
                                return;
                            }

                            if (CollectionPopup.instance.detailpanel.activeSelf == true)
                            {
                                CollectionPopup.instance.CloseItemDetailPanel();
                                return;
                            }

                            if (CollectionPopup.instance.itemupgradepopup.activeSelf == true)
                            {
                                CollectionPopup.instance.HideItemUpgradePopup(true);
                                return;
                            }


                            // Only after every inner panel checked above is closed does the
                            // collection screen itself close.
                            CollectionPopup.instance.OnBtnClose();
                        }                        

                        break;

                    case AppData.LOBBY_STATE.Lobby_Skill:
                        // Escape is ignored while a skill upgrade is in progress.
                        if (SkillPopup.instance.bSkillUpgradeProc == false)
                        {


                            if (SecMessagePopup.instance.bEnable == true)
                            {
                                SecMessagePopup.instance.OnBtnClose();
                                return;
                            }

                            if (MessagePopup.instance.bEnable == true)
                            {
                                MessagePopup.instance.OnBtnClose();
                                return;
                            }

                            // skilltippopup and skillloongetpopup are hidden by name.
                            // SkillUnLockPopup is tested by its GameObject's active state rather
                            // than a bEnable flag.
                            if (SkillPopup.instance.transform.Find("skilltippopup").gameObject.activeSelf == true)
                            {
                                SkillPopup.instance.transform.Find("skilltippopup").gameObject.SetActive(false);
                                return;
                            }

                            if (SkillPopup.instance.transform.Find("skillloongetpopup").gameObject.activeSelf == true)
                            {
                                SkillPopup.instance.transform.Find("skillloongetpopup").gameObject.SetActive(false);
                                return;
                            }

                            if (SkillUnLockPopup.instance.gameObject.activeSelf == true)
                            {
                                SkillUnLockPopup.instance.Close();
                                return;
                            }

                            if (SkillSelectPopup.instance.bEnable == true)
                            {
                                SkillSelectPopup.instance.OnBtnClose();
                                return;
                            }

                            SkillPopup.instance.Close();
                        }
                        break;

                    case AppData.LOBBY_STATE.Lobby_Archive:
                        // While the gacha popup is active over the archive, Escape does nothing.
                        if(GaChaPopup.instance.gameObject.activeSelf == false)
                        {


                            if (SecMessagePopup.instance.bEnable == true)
                            {
                                SecMessagePopup.instance.OnBtnClose();
                                return;
                            }

                            if (MessagePopup.instance.bEnable == true)
                            {
                                MessagePopup.instance.OnBtnClose();
                                return;
                            }

                            ArchivePopup.instance.Close();
                        }
                        break;


                    case AppData.LOBBY_STATE.Lobby_BattleSelect:
                        // These cases use break instead of return. Nothing follows the switch in
                        // Update, so the effect is still a single close per press.
                        if (SecMessagePopup.instance.bEnable == true)
                        {
                            SecMessagePopup.instance.OnBtnClose();
                            break;
                        }

                        if (MessagePopup.instance.bEnable == true)
                        {
                            MessagePopup.instance.OnBtnClose();
                            break;
                        }

                        SelectBattlePopup.instance.Close();
                        break;

                    case AppData.LOBBY_STATE.Lobby_DayDungeonSelect:
                        if (SecMessagePopup.instance.bEnable == true)
                        {
                            SecMessagePopup.instance.OnBtnClose();
                            break;
                        }

                        if (MessagePopup.instance.bEnable == true)
                        {
                            MessagePopup.instance.OnBtnClose();
                            break;
                        }

                        // The ad ruby panel is closed before the dungeon popup itself.
                        if (DayDungeonPopup.instance.adruBack.activeSelf == true)
                        {
                            DayDungeonPopup.instance.CloseAdRubyPopup();
                            break;
                        }


                        DayDungeonPopup.instance.Close();
                        break;



                    case AppData.LOBBY_STATE.Lobby_StageSelect:
                        // Stage and stage-step selection close immediately, with no message-popup
                        // checks first.
                        StagePopup.instance.OnBtnClose();
                        break;

                    case AppData.LOBBY_STATE.Lobby_StageStepSelect:
                        StageStepPopup.instance.Close();
                        break;



                }
            }

            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_Battle)
            {
                // Escape toggles pause: it shows the pause popup when it is closed and resumes
                // when it is open.
                if(PausePopup.instance.bEnable == false)
                {
                    PausePopup.instance.Show();
                    
                }
                else if (PausePopup.instance.bEnable == true)
                {
                    
                    PausePopup.instance.Resume();
                }
            }

            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold ||
                AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
            {

                // The day-dungeon modes share the same pause toggle as battle.
                if (PausePopup.instance.bEnable == false)
                {
                    PausePopup.instance.Show();

                }
                else if (PausePopup.instance.bEnable == true)
                {

                    PausePopup.instance.Resume();
                }
            }

        }
    }

    public void BackFirstMsgPopup()
    {
    }

    public void BackSecondMsgPopup()
    {
    }
}
