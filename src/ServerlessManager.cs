/*
 * Sends the game's player data to a set of HTTP endpoints and loads it back, acting as the one
 * client for every server table the game uses. Each public request method builds a dictionary with
 * a "method" action and the player's values decrypted from AppData, then passes it to Post. Post
 * serializes the dictionary to JSON and runs WaitForRequest as a coroutine. When the request
 * completes, the method calls a StringTo… parser and then the caller's success callback, or the
 * failure callback on a transport error. Parsers write straight into static stores such as
 * AppData, ItemStates and ArchiveDatas, or leave a value in the shared Server_Result field for a
 * Getter callback to read. Saves that span several tables nest each request inside the previous
 * one's success callback, so the tables are written strictly one after another.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A Unity component kept alive across scenes and reached through the static Instance. Every
/// request coroutine it starts runs on this object, so deactivating its GameObject or destroying it
/// stops pending requests from ever calling back.
/// </summary>
public class ServerlessManager : MonoBehaviour {
    //----------------------------------------------------------------------
    //DB Control 함수들 URL 코드.
    public string strUserInfomationCtrlURL = "";
    /// <summary>
    /// Endpoint URLs, one per server-side controller. Unity serializes public fields, so values set
    /// on the component replace these empty defaults. Most endpoints serve several actions, chosen
    /// by the "method" entry that each request adds to its parameters.
    /// </summary>
    public string strUserItemInventoryCtrlURL = "";
    public string strNormalStageSstageCtrlURL = "";
    public string strRandomShopContentCtrlURL = "";
    public string strItemTableCtrlURL = "";
    public string strPostOfficeCtrlURL = "";
    public string strArchiveCtrlURL = "";
    public string strCommonCtrlURL = "";
    public string strDailyCtrlURL = "";
    public string strSkillCtrlURL = "";
    public string strPresentInGameCtrlURL = "";
    /// <summary>
    /// Read only by IsServerCheck, which posts an empty parameter set to it.
    /// </summary>
    public string strServerCheckCtrlURL = "";

    //----------------------------------------------------------------------
    public bool bUsingCautionPopup = true;
    /// <summary>
    /// ProcCheckTimeOut shows this object once a request has been pending for two seconds and hides
    /// it again when the request ends or times out. A null reference simply skips the popup.
    /// </summary>
    public GameObject CautionPopup;
    public GameObject Error;

    //----------------------------------------------------------------------
    object Server_Result;

    /// <summary>
    /// Callback type for requests whose parser leaves a value in Server_Result. Depending on the
    /// request, that value is an int, a List&lt;int&gt;, a PvPAICtrl, a float percentage, a string,
    /// a string[] or a list. For most requests it is null when the response was rejected.
    /// </summary>
    public delegate void Getter(object _arg);
    /// <summary>
    /// Set in Awake to the most recently awakened component, so a second copy in a later scene
    /// would replace the first.
    /// </summary>
    public static ServerlessManager Instance;

    void Awake()
    {
        // Any script can then call the request methods through Instance without holding a
        // reference.
        Instance = this;

        // Keeps the GameObject, and with it any running request coroutine, alive through scene
        // loads, so callbacks still fire after a scene change.
        DontDestroyOnLoad(gameObject);
    }

    //----------------------------------------------------------------------
    //<<< 무조건 다른 함수보다 가장 앞에서 호출한다 >>>
    public void IsServerCheck(Action _check_on, Action _check_off, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // The parameters are empty: this endpoint takes no action name and no user ID. On success
        // the raw reply decides which of the two callbacks runs. Both are invoked without a null
        // check, so callers must pass both.
        Post(strServerCheckCtrlURL, param
            , (str) => {
                // A reply whose "state" is "y" selects _check_on. An error reply or any other
                // state value falls through to _check_off, not to _failed.
                if(StringToServerCheckState(str))
                {
                    _check_on();
                    return;
                }

                // Reached for every completed request that did not report "y", including an
                // unparseable or error reply.
                _check_off();
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Returns true only when the reply is a JSON object whose "state" field, turned into a string,
    /// equals "y" exactly (case-sensitive).
    /// </summary>
    public bool StringToServerCheckState(string _str)
    {
        // Starts false, so an error reply returns false. The pre-check below is a substring search
        // over the whole reply, so a reply with the word "error" anywhere, even inside a value, is
        // also rejected. The same pre-check guards almost every parser below.
        bool result = false;

        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return result;
        }

        // Expects a single JSON object, not an array. A missing "state" key throws
        // KeyNotFoundException inside the success callback.
        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(_str);
        result = Convert.ToString(json["state"]).Equals("y");
        
        return result;
    }
    
    //---------------------------------------------
    //계정삭제.
    public void Delete_User(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        // Identifies the account by both the user ID and the social ID, read decrypted from
        // AppData at call time.
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("method", "DeleteUser");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());

        // The reply text is ignored here. Any request that completes without a transport error
        // counts as success, even if the body reports a problem.
        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //---------------------------------------------
    //복구유저여부 문자열 로드.
    public void Get_UserRecovState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        // Reads the recovery flag for the current user ID only.
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("method", "GetRecovUserState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                // Runs before _after, so the callback sees AppData.IsRecovUserState already
                // updated. On an error reply the flag is left unchanged, but _after still runs.
                StringToUserRecovState(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Writes AppData.IsRecovUserState back under the user ID, the same flag that
    /// Get_UserRecovState reads.
    /// </summary>
    public void Set_UserRecovState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("method", "UpdateRecovUserState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("IsRecovUser", AppData.IsRecovUserState.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void StringToUserRecovState(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Takes the first row of a JSON array, so an empty array throws IndexOutOfRangeException.
        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        // Convert.ToInt32 accepts a JSON number or a numeric string. A non-numeric value throws
        // FormatException.
        AppData.IsRecovUserState = Convert.ToInt32(json[0]["IsRecovUser"]);
    }

    //---------------------------------------------
    public void Save_In_Server_UserInfomation(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // The registration flag is set to true before the request. The payload therefore always
        // sends InServer = 1, and the local flag stays true even if the request then fails.
        AppData.bIsRegistInServer = true;

        param.Add("method", "Save");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        // Booleans travel as 1 or 0. The loaders turn them back with == 1.
        param.Add("InServer", AppData.bIsRegistInServer ? 1 : 0);
        param.Add("Tutorial", AppData.bTutorial ? 1 : 0);
        param.Add("AddSkillSlot2", AppData.bAddSkillSlot2 ? 1 : 0);
        param.Add("OpenSkillADSlot", AppData.bOpenSkillADSlot ? 1 : 0);
        param.Add("PVPRank", (int)(AppData.ePVPRanking));
        param.Add("RankPoint", AppData.nRankPoint.GetDecrypted());
        param.Add("Coin", AppData.nCoin.GetDecrypted());
        param.Add("Ruby", AppData.nRuby.GetDecrypted());
        param.Add("Loon", AppData.nRoon.GetDecrypted());
        param.Add("RevolutionStone", AppData.nRevolutionStone.GetDecrypted());
        param.Add("Wins", AppData.nPVPWins.GetDecrypted());
        param.Add("Draws", AppData.nPVPDraws.GetDecrypted());
        param.Add("Loses", AppData.nPVPLoses.GetDecrypted());
        param.Add("StatusPoint", AppData.nStatusPoint.GetDecrypted());
        param.Add("StatusAttackPointStep", AppData.nStatusAttackPointStep.GetDecrypted());
        param.Add("StatusCriticalStep", AppData.nStatusCriticalStep.GetDecrypted());
        param.Add("StatusHPStep", AppData.nStatusHPStep.GetDecrypted());
        param.Add("UpgradeRunSpeedStep", AppData.nUpgradeRunSpeedStep.GetDecrypted());
        param.Add("UpgradeMPRetentionStep", AppData.nUpgradeMpRetentionStep.GetDecrypted());
        param.Add("UpgradeBlinkCoolStep", AppData.nUpgradeBlinkCoolStep.GetDecrypted());
        param.Add("UpgradeGoldRatioStep", AppData.nUpgradeGoldStep.GetDecrypted());
        param.Add("UpgradeRangeStep", AppData.nUpgradeRangeStep.GetDecrypted());
        param.Add("UpgradeHPPotionStep", AppData.nUpgradeHPPotionStep.GetDecrypted());
        param.Add("UpgradeReloadStep", AppData.nUpgradeReloadStep.GetDecrypted());
        param.Add("Nickname", AppData.strNickName.GetDecrypted());
        param.Add("SkillSlot1", AppData.strSkillSlot1.GetDecrypted());
        param.Add("SkillSlot2", AppData.strSkillSlot2.GetDecrypted());
        param.Add("SkillSlot3", AppData.strSkillSlot3.GetDecrypted());
        param.Add("SkillSlot4", AppData.strSkillSlot4.GetDecrypted());
        param.Add("SkillSlot5", AppData.strSkillSlot5.GetDecrypted());
        param.Add("SkillSlot6", AppData.strSkillSlot6.GetDecrypted());
        param.Add("WeaponSlot", AppData.nWeapon.GetDecrypted());
        param.Add("ClothSlot", AppData.nCloth.GetDecrypted());
        param.Add("PetSlot", AppData.nPet.GetDecrypted());
        param.Add("Weapon_Idx", AppData.nWeapon_Idx.GetDecrypted());
        param.Add("Cloth_Idx", AppData.nCloth_Idx.GetDecrypted());
        param.Add("Pet_Idx", AppData.nPet_Idx.GetDecrypted());
        param.Add("DamageToWorldBoss", AppData.fDamageToWorldBoss.GetDecrypted());
        param.Add("DamageToLoonGolem", AppData.fDamageToLoonGolem.GetDecrypted());
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());
        param.Add("WeaponCard", AppData.nWeaponCard.GetDecrypted());
        param.Add("ClothCard", AppData.nClothCard.GetDecrypted());
        param.Add("PetCard", AppData.nPetCard.GetDecrypted());
        param.Add("ClothNormalCard", AppData.nClothNormalCard.GetDecrypted());
        param.Add("WeaponNormalCard", AppData.nWeaponNormalCard.GetDecrypted());
        param.Add("DailyPackOffset", AppData.nDailyPackOffset.GetDecrypted());
        param.Add("OpenPackageState", AppData.nOpenPackageState.GetDecrypted());
        // Dates are formatted as yyyy-MM-dd HH:mm:ss and passed through AppData.FuckingDateFormat
        // before sending. When the user row is loaded, these same three date fields are shifted by
        // minus nine hours.
        param.Add("LobbyDoubleGoldDate", AppData.FuckingDateFormat(AppData.Lobby_Double_Gold_Date.ToString("yyyy-MM-dd HH:mm:ss")));
        param.Add("DailyPackState", AppData.strDailyPackState.GetDecrypted());
        param.Add("DailyPackPrevGetDate", AppData.FuckingDateFormat(AppData.strDailyPackPrevGetDate.GetDecrypted()));
        param.Add("CurrOffGoldCount", AppData.nCurrOffGoldCount.GetDecrypted());
        param.Add("MaxOffGoldCount", AppData.nMaxOffGoldCount.GetDecrypted());
        param.Add("CreateDate", AppData.FuckingDateFormat(AppData.strCreateDate.GetDecrypted()));

        // After the main row is stored, the chain saves archive states, archive params, stage
        // clears, skill states and the daily state, in that order. Each step starts from the
        // previous one's success callback. The follow-up steps pass null as their failure
        // callback, so a failure after the first request ends the chain without calling either
        // _after or _failed.
        Post(strUserInfomationCtrlURL, param
            , (str) => {
                Insert_In_Server_UserArchiveStates(() => {
                    Insert_In_Server_UserArchiveParams(() => {
                        Save_In_Server_NormalStageClear(() => {
                            Insert_In_Server_UserSkillState(() => {
                                // Set_To_Server_DailyState is last in the chain and is the only
                                // step that receives _after.
                                Set_To_Server_DailyState(_after, null);
                            }, null);
                        }, null);
                    }, null);
                }, null);
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }
    /// <summary>
    /// Sends only stage states, one character per stage, for stages 1..nMaxStageNum. For example,
    /// states 2, 1 and 0 for three stages give "210". Stars and present counts are sent only by
    /// Update_To_Server_NormalStageClear.
    /// </summary>
    public void Save_In_Server_NormalStageClear(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        string _str = "";
        for (int i = 0; i < (int)AppData.nMaxStageNum; i++)
        {
            // A state of 10 or more would add two characters and shift every later stage, because
            // the loader reads exactly one character per stage.
            _str += string.Format("{0}", AppData.GetStageState(i + 1));
        }

        param.Add("method", "Save");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("State", _str);

        Post(strNormalStageSstageCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Sends every local inventory cell in one InsertItemInInventory call, each copied into a
    /// Param_Cell row.
    /// </summary>
    public void Insert_In_Server_UserInventory(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        List<Param_Cell> items = new List<Param_Cell>();

        for (int i = 0; i < ItemStates.liInven.Count; i++)
        {
            items.Add(new Param_Cell()
            {
                UserID = ItemStates.liInven[i].UserID,
                ItemIdx = ItemStates.liInven[i].nIdx,
                ItemID = ItemStates.liInven[i].nID,
                ItemUpgrade = ItemStates.liInven[i].Upgrade,
                ItemCount = ItemStates.liInven[i].nCount,
                ItemCritical = ItemStates.liInven[i].Critical,
                ItemGetDate = ItemStates.liInven[i].dtGet
            });
        }

        // Rows go out sorted by item index, ascending, whatever order liInven is in. OrderBy is
        // stable, so equal indices keep their list order.
        items = items.OrderBy(c => c.ItemIdx).ToList();

        param.Add("method", "InsertItemInInventory");
        // JsonWriter turns the list into a JSON array of row objects. No top-level UserID is sent,
        // so each row carries its own.
        param.Add("Items", items);

        Post(strUserItemInventoryCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Same payload as Insert_In_Server_UserInventory, but built only from the given cells. An
    /// empty list still sends a request, with an empty Items array.
    /// </summary>
    public void Insert_In_Server_UserInventory_Range(List<UserInventory.Inventory.InventoryCell> _cells, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        List<Param_Cell> items = new List<Param_Cell>();
        for (int i = 0; i < _cells.Count; i++)
        {
            items.Add(new Param_Cell()
            {
                UserID = _cells[i].UserID,
                ItemIdx = _cells[i].nIdx,
                ItemID = _cells[i].nID,
                ItemUpgrade = _cells[i].Upgrade,
                ItemCount = _cells[i].nCount,
                ItemCritical = _cells[i].Critical,
                ItemGetDate = _cells[i].dtGet
            });
        }

        // Sorted by index like the full insert, so rows reach the server in the same order in
        // either path.
        items = items.OrderBy(c => c.ItemIdx).ToList();

        param.Add("method", "InsertItemInInventory");
        param.Add("Items", items);

        Post(strUserItemInventoryCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Single-cell form of the insert. It still wraps the row in an Items list, so the server
    /// receives the same shape as the bulk calls.
    /// </summary>
    public void Insert_In_Server_UserInventoryCell(UserInventory.Inventory.InventoryCell _cell, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        List<Param_Cell> items = new List<Param_Cell>();
        items.Add(new Param_Cell()
        {
            UserID = _cell.UserID,
            ItemIdx = _cell.nIdx,
            ItemID = _cell.nID,
            ItemUpgrade = _cell.Upgrade,
            ItemCount = _cell.nCount,
            ItemCritical = _cell.Critical,
            ItemGetDate = _cell.dtGet
        });

        // Uses the same action name as the bulk inserts. Only the list length differs.
        param.Add("method", "InsertItemInInventory");
        param.Add("Items", items);

        Post(strUserItemInventoryCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Insert_In_Server_UserArchiveStates(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string _str = "";
        // Walks archive IDs 1..Count and appends each state as decimal text, so a character's
        // position matches its ID minus one. For example, states 1, 0 and 2 give "102". Indexing
        // with i + 1 throws KeyNotFoundException unless the IDs are exactly 1..Count.
        for (int i = 0; i < ArchiveDatas.dicArchs.Count; i++)
        {
            ArchiveDatas.ArchiveData _data = ArchiveDatas.dicArchs[i + 1];
            // A null entry is skipped. That shortens the string and moves every later state one
            // position closer to the start.
            if (_data != null)
            {
                _str += string.Format("{0}", _data.nState);
            }
        }

        param.Add("method", "InsertUserArchiveStates");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("State", _str);

        Post(strArchiveCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Insert_In_Server_UserArchiveParams(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();


        string _str = "";
        // Produces "name:count" pairs joined by commas, in the order of strArchiveParams, with no
        // trailing comma. For example, names A and B with counts 3 and 0 give "A:3,B:0".
        // StringToUserArchiveParams splits the same format back.
        for (int i = 0; i < ArchiveDatas.strArchiveParams.Length; i++)
        {
            string paramName = ArchiveDatas.strArchiveParams[i];

            // Every name in strArchiveParams must exist in dicArchiveParams. Otherwise the indexer
            // throws KeyNotFoundException before any request is sent.
            int paramCount = ArchiveDatas.dicArchiveParams[paramName];

            _str += string.Format("{0}:{1}", paramName, paramCount);

            if(i < ArchiveDatas.strArchiveParams.Length - 1)
            {
                _str += ",";
            }
        }

        param.Add("method", "InsertUserArchiveParams");
        param.Add("UserID",AppData.strUserID.GetDecrypted());
        param.Add("ArchiveParams", _str);

        Post(strArchiveCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Insert_In_Server_UserIAPReceipts(List<string[]> _receipts, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        // An empty receipt list returns at once: no request is made and neither callback is
        // called.
        if (_receipts.Count <= 0)
        {
            return;
        }

        Dictionary<string, object> param = new Dictionary<string, object>();

        List<Receipt_Cell> items = new List<Receipt_Cell>();
        for (int i = 0; i < _receipts.Count; i++)
        {
            // Each receipt array is read by position: [0] is the product ID, [1] the purchase date
            // and [2] the transaction ID. An array shorter than three throws
            // IndexOutOfRangeException.
            items.Add(new Receipt_Cell()
            {
                UserID = AppData.strUserID.GetDecrypted(),
                ProductID = _receipts[i][0],
                PurchaseDate = _receipts[i][1],
                TransactionID = _receipts[i][2]
            });
        }

        param.Add("method", "AddIAPReceipts");
        param.Add("Items", items);

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Sends one pet's full data record under the given name. The update and upsert pet calls
    /// further down send the same field set.
    /// </summary>
    public void Insert_In_Server_UserPetInfo(string _name, PetDB.PetDatas.PetData _data, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "InsertPetInfo");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("PetName", _name);
        param.Add("PetType", _data.nType);
        param.Add("PetLevel", _data.nLevel);
        param.Add("PetStep", _data.nStep);
        param.Add("PetAddAttackStep", _data.nAddAttackStep);
        param.Add("PetAddNormalRatioStep", _data.nAddNormalRatioStep);
        param.Add("PetAddCooldownStep", _data.nAddCooldownStep);
        param.Add("PetNormalRatio", _data.fNormalRatio);
        param.Add("PetSkillRatio", _data.fSkillRatio);
        param.Add("PetSkillRatioStep", _data.fSkillRatioStep);
        param.Add("PetCooltime", _data.fCooltime);
        param.Add("PetCooltimeStep", _data.fCooltimeStep);
        param.Add("PetNext", _data.strNext);
        param.Add("PetSkillName", _data.strSkill);
        param.Add("PetSkillDst", _data.strSkillDst);

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Insert_In_Server_UserADDate(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string _str = "";
        // Encodes each ad-date entry as "name/yyyy-MM-dd HH:mm:ss" and joins the entries with
        // commas. That date format contains no slash or comma, so StringToUserADDate can split on
        // ',' and then '/' to recover them.
        for (int i = 0; i < CustomADDateUser.strADDateName.Length; i++)
        {
            string paramName = CustomADDateUser.strADDateName[i];

            // Reads the current value for each name, in strADDateName order, from the
            // CustomADDateUser singleton.
            DateTime paramData = CustomADDateUser.Instance.Get(paramName);

            _str += string.Format("{0}/{1}", paramName, paramData.ToString("yyyy-MM-dd HH:mm:ss"));

            if (i < CustomADDateUser.strADDateName.Length - 1)
            {
                _str += ",";
            }
        }

        param.Add("method", "InsertADDate");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("Params", _str);

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Insert_In_Server_UserPetInfos(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        List<PetInfo_Cell> items = new List<PetInfo_Cell>();
        // Selects inventory cells whose item data has the pet type. The Where is lazy and only
        // runs when ToList is called below.
        var petcells = ItemStates.liInven.Where(c => AppData.GetItemData(c.nID).eType == ItemData.ItemType.Item_Pet);

        // Enumerable.Where never returns null, so this branch is always taken. The empty case is
        // handled by the count check below.
        if (petcells != null)
        {
            List<UserInventory.Inventory.InventoryCell> _findCells = petcells.ToList();

            if (_findCells.Count > 0)
            {
                for (int i = 0; i < _findCells.Count; i++)
                {
                    // The pet record is looked up by the item's name, so the pet data and the item
                    // must share that name.
                    string _findPetName = (string)AppData.GetItemData(_findCells[i].nID).strName;
                    PetDB.PetDatas.PetData _data = AppData.GetPetInfo(_findPetName);

                    // One row per pet item in the inventory. Two items with the same name
                    // therefore produce two identical rows.
                    items.Add(new PetInfo_Cell()
                    {
                        UserID = _findCells[i].UserID,
                        PetName = _findPetName,
                        PetType = _data.nType,
                        PetLevel = _data.nLevel,
                        PetStep = _data.nStep,
                        PetAddAttackStep = _data.nAddAttackStep,
                        PetAddNormalRatioStep = _data.nAddNormalRatioStep,
                        PetAddCooldownStep = _data.nAddCooldownStep,
                        PetNormalRatio = _data.fNormalRatio,
                        PetSkillRatio = _data.fSkillRatio,
                        PetSkillRatioStep = _data.fSkillRatioStep,
                        PetCooltime = _data.fCooltime,
                        PetCooltimeStep = _data.fCooltimeStep,
                        PetNext = _data.strNext,
                        PetSkillName = _data.strSkill,
                        PetSkillDst = _data.strSkillDst
                    });
                }

                param.Add("method", "InsertPetInfos");
                param.Add("Items", items);

                Post(strUserInfomationCtrlURL, param
                    , (str) => {
                        if (_after != null)
                        {
                            _after();
                        }
                        return;
                    }, () => {
                        if (_failed != null)
                        {
                            _failed();
                        }
                        return;
                    }
                );
            }
            else
            {
                // With no pet in the inventory, no request is made and _failed is called instead,
                // so an empty pet list reports as a failure.
                if(_failed != null)
                {
                    _failed();
                }
            }
        }
    }

    public void Insert_In_Server_UserSkillState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string fs = "", ws = "", ls = "", xs = "";
        // Reads five skills per element, in a fixed order. StringToUserSkillState writes the
        // digits back using this same order, so the two lists must stay in step.
        List<int> fires = new List<int>() {
            AppData.GetSkillState("FireBolt")
            , AppData.GetSkillState("FireBall")
            , AppData.GetSkillState("FireArrow")
            , AppData.GetSkillState("FireWall")
            , AppData.GetSkillState("FireExplosion")
        };

        List<int> waters = new List<int>() {
            AppData.GetSkillState("IceBolt")
            , AppData.GetSkillState("IceArrow")
            , AppData.GetSkillState("WaterShield")
            , AppData.GetSkillState("IceStrike")
            , AppData.GetSkillState("FrostField")
        };

        List<int> lights = new List<int>() {
            AppData.GetSkillState("LightingBolt")
            , AppData.GetSkillState("LightingBall")
            , AppData.GetSkillState("ChainLighting")
            , AppData.GetSkillState("ElectricShower")
            , AppData.GetSkillState("ElectricBlast")
        };

        List<int> winds = new List<int>() {
            AppData.GetSkillState("AirGun")
            , AppData.GetSkillState("WindBlade")
            , AppData.GetSkillState("BlowAttack")
            , AppData.GetSkillState("WindCutter")
            , AppData.GetSkillState("Accelerate")
        };

        int loopMax = 5;

        // Each element's five states become a five-character string; for example, fire states 1,
        // 1, 0, 0 and 0 give "11000". A state above 9 would add extra digits, and the loader,
        // which reads exactly five characters, would then assign them to the wrong skills.
        for (int i = 0; i < loopMax; i++)
        {
            fs += string.Format("{0}", fires[i]);
            ws += string.Format("{0}", waters[i]);
            ls += string.Format("{0}", lights[i]);
            xs += string.Format("{0}", winds[i]);
        }

        param.Add("method", "Save");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("FireSkills", fs);
        param.Add("WaterSkills", ws);
        param.Add("LightingSkills", ls);
        param.Add("WindSkills", xs);

        Post(strSkillCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Insert_In_Server_UserHiddenStatusState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string _str = "";
        int cnt = 0;
        // Joins "name:value" pairs for every hidden status entry, decrypting both the key and the
        // value. Commas go only between entries; cnt tracks the position because foreach gives no
        // index.
        foreach (var m in HiddenStatus.Instance.dicStatus)
        {
            string strName = m.Key.GetDecrypted();
            float fValue = m.Value.fValue.GetDecrypted();
            string ms = string.Format("{0}:{1}", strName, fValue);
            _str += ms;

            if (cnt < HiddenStatus.Instance.dicStatus.Count - 1)
            {
                _str += ",";
            }

            cnt += 1;
        }


        param.Add("method", "SaveHiddenStatusState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("States", _str);

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Insert_In_Server_UserPostBox(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        List<Post_Cell> items = new List<Post_Cell>();
        // Copies every entry of AppData.liPosts into Post_Cell rows, received or not, using each
        // entry's Value.
        foreach (var c in AppData.liPosts)
        {
            items.Add(
                new Post_Cell()
                {
                    IsRecv = c.Value.bRecv == true ? 1 : 0,
                    Sender = c.Value.strSender,
                    Reciver = c.Value.strReciver,
                    Body = c.Value.strBody,
                    Present = c.Value.present,
                    RecvDate = c.Value.RecvTime,
                    MaxDate = c.Value.MaxTime
                }
            );
        }

        // Rows are sent oldest first, ordered by parsing RecvDate. A RecvDate that DateTime.Parse
        // cannot read throws before any request is sent.
        items = items.OrderBy(c => DateTime.Parse(c.RecvDate)).ToList();

        param.Add("method", "InsertUserPostBox");
        param.Add("Items", items);

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Insert_In_Server_UserPostBoxLasted(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        List<Post_Cell> items = new List<Post_Cell>();
        int cnt = 0;
        foreach (var c in AppData.liPosts)
        {
            // Adds only the entry at the final enumeration position of liPosts, found by counting.
            // With an empty liPosts the Items list is empty, but the request is still sent.
            if (cnt == AppData.liPosts.Count - 1)
            {
                items.Add(
                    new Post_Cell()
                    {
                        IsRecv = c.Value.bRecv == true ? 1 : 0,
                        Sender = c.Value.strSender,
                        Reciver = c.Value.strReciver,
                        Body = c.Value.strBody,
                        Present = c.Value.present,
                        RecvDate = c.Value.RecvTime,
                        MaxDate = c.Value.MaxTime
                    }
                );
            }
            cnt++;
        }

        // Uses the same action as the full post box insert, so the server receives a one-row list
        // of the same shape.
        param.Add("method", "InsertUserPostBox");
        param.Add("Items", items);

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Insert_In_Server_UseCouponLog(string _coupon,ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "LogCoupon");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("Coupon", _coupon);
        // The use time comes from GameTime.Now. It uses the same format as the other dates but is
        // not passed through FuckingDateFormat.
        param.Add("UseDate", GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Takes the ID, nickname and login from its arguments, not from AppData, so the caller decides
    /// which account is logged.
    /// </summary>
    public void Insert_In_Server_UserDeletedLog(string _id, string _nick, string _login, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "LogDeletedUser");
        param.Add("UserID", _id);
        param.Add("Nickname", _nick);
        param.Add("Login", _login);

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }


    /// <summary>
    /// Removes the inventory for the current user ID in one action, without sending any item rows.
    /// </summary>
    public void Delete_In_Server_UserInventory(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "DeleteInventory");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strUserItemInventoryCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Targets one inventory row by both item ID and item index.
    /// </summary>
    public void Delete_In_Server_UserInventoryCell(UserInventory.Inventory.InventoryCell _cell, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "DeleteItemInInventory");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("ItemID", _cell.nID);
        param.Add("ItemIdx", _cell.nIdx);

        Post(strUserItemInventoryCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// DelUserPostBox and DelMyPost below both go to the post office endpoint with only the user
    /// ID. They differ only in the action name.
    /// </summary>
    public void Delete_In_Server_UserPostBox(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "DelUserPostBox");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Delete_In_Server_MyPostList(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "DelMyPost");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Posts to the daily endpoint. Check_To_Server_ReLocalDailyState queries the same per-user
    /// record under another action.
    /// </summary>
    public void Delete_In_Server_ReLocalDailyState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "DelReLocalDailyState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strDailyCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //---------------------------------------------
    public void Update_To_Server_UserInfomation(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // The daily-pack date is parsed before any parameter is added. An unparseable stored value
        // therefore throws FormatException, and no request is made.
        DateTime downGradeDate = DateTime.Parse(AppData.strDailyPackPrevGetDate.GetDecrypted());


        param.Add("method", "Update");
        // Unlike Save_In_Server_UserInfomation, this sends the registration flag as it currently
        // is, without forcing it to true.
        param.Add("InServer", AppData.bIsRegistInServer ? 1 : 0);
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("Tutorial", AppData.bTutorial ? 1 : 0);
        param.Add("AddSkillSlot2", AppData.bAddSkillSlot2 ? 1 : 0);
        param.Add("OpenSkillADSlot", AppData.bOpenSkillADSlot ? 1 : 0);
        param.Add("PVPRank", (int)(AppData.ePVPRanking));
        param.Add("RankPoint", AppData.nRankPoint.GetDecrypted());
        param.Add("Coin", AppData.nCoin.GetDecrypted());
        param.Add("Ruby", AppData.nRuby.GetDecrypted());
        param.Add("Loon", AppData.nRoon.GetDecrypted());
        param.Add("RevolutionStone", AppData.nRevolutionStone.GetDecrypted());
        param.Add("Wins", AppData.nPVPWins.GetDecrypted());
        param.Add("Draws", AppData.nPVPDraws.GetDecrypted());
        param.Add("Loses", AppData.nPVPLoses.GetDecrypted());
        param.Add("StatusPoint", AppData.nStatusPoint.GetDecrypted());
        param.Add("StatusAttackPointStep", AppData.nStatusAttackPointStep.GetDecrypted());
        param.Add("StatusCriticalStep", AppData.nStatusCriticalStep.GetDecrypted());
        param.Add("StatusHPStep", AppData.nStatusHPStep.GetDecrypted());
        param.Add("UpgradeRunSpeedStep", AppData.nUpgradeRunSpeedStep.GetDecrypted());
        param.Add("UpgradeMPRetentionStep", AppData.nUpgradeMpRetentionStep.GetDecrypted());
        param.Add("UpgradeBlinkCoolStep", AppData.nUpgradeBlinkCoolStep.GetDecrypted());
        param.Add("UpgradeGoldRatioStep", AppData.nUpgradeGoldStep.GetDecrypted());
        param.Add("UpgradeRangeStep", AppData.nUpgradeRangeStep.GetDecrypted());
        param.Add("UpgradeHPPotionStep", AppData.nUpgradeHPPotionStep.GetDecrypted());
        param.Add("UpgradeReloadStep", AppData.nUpgradeReloadStep.GetDecrypted());
        param.Add("Nickname", AppData.strNickName.GetDecrypted());
        param.Add("SkillSlot1", AppData.strSkillSlot1.GetDecrypted());
        param.Add("SkillSlot2", AppData.strSkillSlot2.GetDecrypted());
        param.Add("SkillSlot3", AppData.strSkillSlot3.GetDecrypted());
        param.Add("SkillSlot4", AppData.strSkillSlot4.GetDecrypted());
        param.Add("SkillSlot5", AppData.strSkillSlot5.GetDecrypted());
        param.Add("SkillSlot6", AppData.strSkillSlot6.GetDecrypted());
        param.Add("WeaponSlot", AppData.nWeapon.GetDecrypted());
        param.Add("ClothSlot", AppData.nCloth.GetDecrypted());
        param.Add("PetSlot", AppData.nPet.GetDecrypted());
        param.Add("Weapon_Idx", AppData.nWeapon_Idx.GetDecrypted());
        param.Add("Cloth_Idx", AppData.nCloth_Idx.GetDecrypted());
        param.Add("Pet_Idx", AppData.nPet_Idx.GetDecrypted());
        param.Add("DamageToWorldBoss", AppData.fDamageToWorldBoss.GetDecrypted());
        param.Add("DamageToLoonGolem", AppData.fDamageToLoonGolem.GetDecrypted());
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());
        param.Add("WeaponCard", AppData.nWeaponCard.GetDecrypted());
        param.Add("ClothCard", AppData.nClothCard.GetDecrypted());
        param.Add("PetCard", AppData.nPetCard.GetDecrypted());
        param.Add("ClothNormalCard", AppData.nClothNormalCard.GetDecrypted());
        param.Add("WeaponNormalCard", AppData.nWeaponNormalCard.GetDecrypted());
        param.Add("DailyPackOffset", AppData.nDailyPackOffset.GetDecrypted());
        param.Add("OpenPackageState", AppData.nOpenPackageState.GetDecrypted());
        param.Add("LobbyDoubleGoldDate", AppData.FuckingDateFormat(AppData.Lobby_Double_Gold_Date.ToString("yyyy-MM-dd HH:mm:ss")));
        param.Add("DailyPackState", AppData.strDailyPackState.GetDecrypted());
        // This date is re-formatted from the parsed DateTime rather than going through
        // FuckingDateFormat as in the save path. The other date fields still use
        // FuckingDateFormat.
        param.Add("DailyPackPrevGetDate", downGradeDate.ToString("yyyy-MM-dd HH:mm:ss"));
        param.Add("CurrOffGoldCount", AppData.nCurrOffGoldCount.GetDecrypted());
        param.Add("MaxOffGoldCount", AppData.nMaxOffGoldCount.GetDecrypted());
        param.Add("CreateDate", AppData.FuckingDateFormat(AppData.strCreateDate.GetDecrypted()));

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_In_Server_UserInfomation(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        // Updates the user row, then archive states, archive params, stage clears, skill states
        // and the daily state. Each step starts from the previous step's success. Every step gets
        // _failed, so the first failure ends the chain and reports once; _after runs only when all
        // six succeed.
        Update_To_Server_UserInfomation(() => {
            Update_To_Server_UserArchiveStates(() => {
                Update_To_Server_UserArchiveParams(() => {
                    Update_To_Server_NormalStageClear(() => {
                        Update_To_Server_UserSkillState(() => {
                            Update_To_Server_DailyState(_after, _failed);
                        }, _failed);
                    }, _failed);

                }, _failed);
            }, _failed);
        }, () =>
        {
            // The outermost failure handler wraps _failed in a null check. The inner steps do the
            // same check themselves.
            if (_failed != null)
            {
                _failed();
            }
            return;
        }
        );
    }

    /// <summary>
    /// Each partial update from here sends the user ID, usually the social ID too, and one group of
    /// AppData fields decrypted at call time. This one sends the four flags.
    /// </summary>
    public void Update_To_Server_Booleans(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "UpdateBooleans");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("InServer", AppData.bIsRegistInServer ? 1 : 0);
        param.Add("Tutorial", AppData.bTutorial ? 1 : 0);
        param.Add("AddSkillSlot2", AppData.bAddSkillSlot2 ? 1 : 0);
        param.Add("OpenSkillADSlot", AppData.bOpenSkillADSlot ? 1 : 0);
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Equipped weapon, cloth and pet IDs travel together with their inventory indices, so a slot
    /// and its index stay paired on the server.
    /// </summary>
    public void Update_To_Server_ItemSlots(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "UpdateItemSlot");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("WeaponSlot", AppData.nWeapon.GetDecrypted());
        param.Add("ClothSlot", AppData.nCloth.GetDecrypted());
        param.Add("PetSlot", AppData.nPet.GetDecrypted());
        param.Add("Weapon_Idx", AppData.nWeapon_Idx.GetDecrypted());
        param.Add("Cloth_Idx", AppData.nCloth_Idx.GetDecrypted());
        param.Add("Pet_Idx", AppData.nPet_Idx.GetDecrypted());
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_SkillSlots(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "UpdateSkillSlot");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("SkillSlot1", AppData.strSkillSlot1.GetDecrypted());
        param.Add("SkillSlot2", AppData.strSkillSlot2.GetDecrypted());
        param.Add("SkillSlot3", AppData.strSkillSlot3.GetDecrypted());
        param.Add("SkillSlot4", AppData.strSkillSlot4.GetDecrypted());
        param.Add("SkillSlot5", AppData.strSkillSlot5.GetDecrypted());
        param.Add("SkillSlot6", AppData.strSkillSlot6.GetDecrypted());
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Currencies and card counts go in one request, so they are written together or not at all
    /// from this client's side.
    /// </summary>
    public void Update_To_Server_UserCurrency(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "UpdateCurrency");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("Coin", AppData.nCoin.GetDecrypted());
        param.Add("Ruby", AppData.nRuby.GetDecrypted());
        param.Add("Loon", AppData.nRoon.GetDecrypted());
        param.Add("RevolutionStone", AppData.nRevolutionStone.GetDecrypted());
        param.Add("WeaponCard", AppData.nWeaponCard.GetDecrypted());
        param.Add("ClothCard", AppData.nClothCard.GetDecrypted());
        param.Add("PetCard", AppData.nPetCard.GetDecrypted());
        param.Add("ClothNormalCard", AppData.nClothNormalCard.GetDecrypted());
        param.Add("WeaponNormalCard", AppData.nWeaponNormalCard.GetDecrypted());
        param.Add("CurrOffGoldCount", AppData.nCurrOffGoldCount.GetDecrypted());
        param.Add("MaxOffGoldCount", AppData.nMaxOffGoldCount.GetDecrypted());
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_UserPoints(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "UpdatePoint");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("StatusPoint", AppData.nStatusPoint.GetDecrypted());
        param.Add("StatusAttackPointStep", AppData.nStatusAttackPointStep.GetDecrypted());
        param.Add("StatusCriticalStep", AppData.nStatusCriticalStep.GetDecrypted());
        param.Add("StatusHPStep", AppData.nStatusHPStep.GetDecrypted());
        param.Add("UpgradeRunSpeedStep", AppData.nUpgradeRunSpeedStep.GetDecrypted());
        param.Add("UpgradeMPRetentionStep", AppData.nUpgradeMpRetentionStep.GetDecrypted());
        param.Add("UpgradeBlinkCoolStep", AppData.nUpgradeBlinkCoolStep.GetDecrypted());
        param.Add("UpgradeGoldRatioStep", AppData.nUpgradeGoldStep.GetDecrypted());
        param.Add("UpgradeRangeStep", AppData.nUpgradeRangeStep.GetDecrypted());
        param.Add("UpgradeHPPotionStep", AppData.nUpgradeHPPotionStep.GetDecrypted());
        param.Add("UpgradeReloadStep", AppData.nUpgradeReloadStep.GetDecrypted());
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_UserPackage(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // As in the full update, the daily-pack date is parsed first, so an unparseable value
        // throws before the request is sent.
        DateTime downGradeDate = DateTime.Parse(AppData.strDailyPackPrevGetDate.GetDecrypted());

        param.Add("method", "UpdatePackage");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("Nickname", AppData.strNickName.GetDecrypted());
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());
        param.Add("DailyPackOffset", AppData.nDailyPackOffset.GetDecrypted());
        param.Add("OpenPackageState", AppData.nOpenPackageState.GetDecrypted());
        param.Add("LobbyDoubleGoldDate", AppData.FuckingDateFormat(AppData.Lobby_Double_Gold_Date.ToString("yyyy-MM-dd HH:mm:ss")));
        param.Add("DailyPackState", AppData.strDailyPackState.GetDecrypted());
        param.Add("DailyPackPrevGetDate", downGradeDate.ToString("yyyy-MM-dd HH:mm:ss"));

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// CreateDate goes through FuckingDateFormat, matching the full save.
    /// </summary>
    public void Update_To_Server_UserString(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "UpdateString");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("Nickname", AppData.strNickName.GetDecrypted());
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());
        param.Add("CreateDate", AppData.FuckingDateFormat(AppData.strCreateDate.GetDecrypted()));

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_UserDamage(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "UpdateDamage");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("DamageToWorldBoss", AppData.fDamageToWorldBoss.GetDecrypted());
        param.Add("DamageToLoonGolem", AppData.fDamageToLoonGolem.GetDecrypted());
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_NormalStageClear(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        string str_state = "";
        string str_star = "";
        string str_present = "";

        // Builds three strings in one pass over stages 1..nMaxStageNum: one state digit and one
        // star digit per stage, plus present counts for the stages selected below.
        for (int i = 0; i < (int)AppData.nMaxStageNum; i++)
        {
            int nStage = i + 1;
            // nWorld is the stage number divided by ten, and nChapter is that divided by ten
            // again, both with integer division. For example, stage 105 gives world 10 and chapter
            // 1.
            int nWorld = nStage / 10;
            int nChapter = nWorld / 10;
            str_state += string.Format("{0}", AppData.GetStageState(nStage));
            str_star += string.Format("{0}", AppData.GetStageStar(nStage));

            // True for stages whose world is a multiple of ten. Together with stage >= 10, that
            // means stages 100–109, 200–209 and so on. Each of these stages appends the same
            // chapter's present count, so ten characters per chapter are sent, and
            // StringToNormalStageClear consumes them at the same stages.
            if (nStage >= 10 && nWorld % 10 == 0)
            {
                str_present += string.Format("{0}", AppData.GetStarPresentCount(nChapter));
            }
        }

        param.Add("method", "UpdateAll");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("State", str_state);
        param.Add("Stars", str_star);
        param.Add("PresentCounts", str_present);

        Post(strNormalStageSstageCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_PostOfficeCheckDate(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // The check date is stored in AppData before the request, so the local value moves to the
        // current time even if the request fails.
        AppData.strPrevGamePostCheckDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        param.Add("method", "UpdateUserPostCheck");
        param.Add("PrevPostOfficeDate", AppData.strPrevGamePostCheckDate.GetDecrypted());
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_UserInventory(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        List<Param_Cell> items = new List<Param_Cell>();

        for (int i = 0; i < ItemStates.liInven.Count; i++)
        {
            items.Add(new Param_Cell()
            {
                UserID = ItemStates.liInven[i].UserID,
                ItemIdx = ItemStates.liInven[i].nIdx,
                ItemID = ItemStates.liInven[i].nID,
                ItemUpgrade = ItemStates.liInven[i].Upgrade,
                ItemCount = ItemStates.liInven[i].nCount,
                ItemCritical = ItemStates.liInven[i].Critical,
                ItemGetDate = ItemStates.liInven[i].dtGet
            });
        }

        items = items.OrderBy(c => c.ItemIdx).ToList();

        // RefleshInventory sends the full, index-sorted inventory with a top-level user ID,
        // whereas the insert calls carry the ID only in each row.
        param.Add("method", "RefleshInventory");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("Items", items);

        Post(strUserItemInventoryCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_UserInventoryCell(UserInventory.Inventory.InventoryCell _cell, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "UpdateInventory");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("ItemID", _cell.nID);
        param.Add("ItemIdx", _cell.nIdx);
        param.Add("ItemUpgrade", _cell.Upgrade);
        param.Add("ItemCount", _cell.nCount);
        param.Add("ItemCritical", _cell.Critical);
        // Sends one cell's fields flat rather than as an Items list. The date goes as the cell's
        // stored string.
        param.Add("ItemGetDate", _cell.dtGet);

        Post(strUserItemInventoryCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_UserArchiveStates(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string _str = "";
        for (int i = 0; i < ArchiveDatas.dicArchs.Count; i++)
        {
            ArchiveDatas.ArchiveData _data = ArchiveDatas.dicArchs[i + 1];
            if (_data != null)
            {
                _str += string.Format("{0}", _data.nState);
            }
        }

        // The encoded string is also kept as the local copy in AppData before sending, so it is
        // stored whether or not the request succeeds.
        AppData.strArchiveState_Local = _str;

        param.Add("method", "UpdateUserArchiveStates");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("State", _str);

        Post(strArchiveCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_UserArchiveParams(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();


        string _str = "";
        for (int i = 0; i < ArchiveDatas.strArchiveParams.Length; i++)
        {
            string paramName = ArchiveDatas.strArchiveParams[i];

            int paramCount = ArchiveDatas.dicArchiveParams[paramName];

            _str += string.Format("{0}:{1}", paramName, paramCount);

            if (i < ArchiveDatas.strArchiveParams.Length - 1)
            {
                _str += ",";
            }
        }

        // As with archive states, the local copy is written before the request is sent.
        AppData.strArchiveParams_Local = _str;

        param.Add("method", "UpdateUserArchiveParams");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("ArchiveParams", _str);

        Post(strArchiveCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Update_To_Server_DailyState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string str_state = "";
        // One character per entry of liDayChecks, in list order. StringToDailySatate reads back
        // one character per entry, so each value must be a single digit to round-trip.
        for (int i = 0; i < AppData.liDayChecks.Count; i++)
        {
            str_state += string.Format("{0}", AppData.liDayChecks[i]);
        }
        param.Add("method", "UpdateDailyState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("DailyLoopCount", AppData.nDailyLoopCount.GetDecrypted());
        param.Add("State", str_state);
        param.Add("PrevDate", AppData.FuckingDateFormat(AppData.strPrevCheckedDate.GetDecrypted()));

        Post(strDailyCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Same encoding as the daily state but for liSpecialDayChecks, with no loop count.
    /// Set_To_Server_SpecialDailyState additionally sends the start date.
    /// </summary>
    public void Update_To_Server_SpecialDailyState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string str_state = "";
        for (int i = 0; i < AppData.liSpecialDayChecks.Count; i++)
        {
            str_state += string.Format("{0}", AppData.liSpecialDayChecks[i]);
        }

        param.Add("method", "UpdateSpecialDailyState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("State", str_state);
        param.Add("PrevDate", AppData.FuckingDateFormat(AppData.strSpecialDailyDate.GetDecrypted()));

        Post(strDailyCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// The payload is identical to Upsert_To_Server_UserPetInfo below; only the action name sent
    /// differs.
    /// </summary>
    public void Update_To_Server_UserPetInfo(string _name, PetDB.PetDatas.PetData _data, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "OnlyUpdatePetInfo");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("PetName", _name);
        param.Add("PetType", _data.nType);
        param.Add("PetLevel", _data.nLevel);
        param.Add("PetStep", _data.nStep);
        param.Add("PetAddAttackStep", _data.nAddAttackStep);
        param.Add("PetAddNormalRatioStep", _data.nAddNormalRatioStep);
        param.Add("PetAddCooldownStep", _data.nAddCooldownStep);
        param.Add("PetNormalRatio", _data.fNormalRatio);
        param.Add("PetSkillRatio", _data.fSkillRatio);
        param.Add("PetSkillRatioStep", _data.fSkillRatioStep);
        param.Add("PetCooltime", _data.fCooltime);
        param.Add("PetCooltimeStep", _data.fCooltimeStep);
        param.Add("PetNext", _data.strNext);
        param.Add("PetSkillName", _data.strSkill);
        param.Add("PetSkillDst", _data.strSkillDst);

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Same fields as Update_To_Server_UserPetInfo, under the UpdatePetInfo action instead of
    /// OnlyUpdatePetInfo.
    /// </summary>
    public void Upsert_To_Server_UserPetInfo(string _name, PetDB.PetDatas.PetData _data, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "UpdatePetInfo");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("PetName", _name);
        param.Add("PetType", _data.nType);
        param.Add("PetLevel", _data.nLevel);
        param.Add("PetStep", _data.nStep);
        param.Add("PetAddAttackStep", _data.nAddAttackStep);
        param.Add("PetAddNormalRatioStep", _data.nAddNormalRatioStep);
        param.Add("PetAddCooldownStep", _data.nAddCooldownStep);
        param.Add("PetNormalRatio", _data.fNormalRatio);
        param.Add("PetSkillRatio", _data.fSkillRatio);
        param.Add("PetSkillRatioStep", _data.fSkillRatioStep);
        param.Add("PetCooltime", _data.fCooltime);
        param.Add("PetCooltimeStep", _data.fCooltimeStep);
        param.Add("PetNext", _data.strNext);
        param.Add("PetSkillName", _data.strSkill);
        param.Add("PetSkillDst", _data.strSkillDst);

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Same five-per-element encoding as Insert_In_Server_UserSkillState, sent to the skill
    /// endpoint under the Update action.
    /// </summary>
    public void Update_To_Server_UserSkillState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string fs = "", ws = "", ls = "", xs = "";

        List<int> fires = new List<int>() {
            AppData.GetSkillState("FireBolt")
            , AppData.GetSkillState("FireBall")
            , AppData.GetSkillState("FireArrow")
            , AppData.GetSkillState("FireWall")
            , AppData.GetSkillState("FireExplosion")
        };

        List<int> waters = new List<int>() {
            AppData.GetSkillState("IceBolt")
            , AppData.GetSkillState("IceArrow")
            , AppData.GetSkillState("WaterShield")
            , AppData.GetSkillState("IceStrike")
            , AppData.GetSkillState("FrostField")
        };

        List<int> lights = new List<int>() {
            AppData.GetSkillState("LightingBolt")
            , AppData.GetSkillState("LightingBall")
            , AppData.GetSkillState("ChainLighting")
            , AppData.GetSkillState("ElectricShower")
            , AppData.GetSkillState("ElectricBlast")
        };

        List<int> winds = new List<int>() {
            AppData.GetSkillState("AirGun")
            , AppData.GetSkillState("WindBlade")
            , AppData.GetSkillState("BlowAttack")
            , AppData.GetSkillState("WindCutter")
            , AppData.GetSkillState("Accelerate")
        };

        int loopMax = 5;

        for (int i = 0; i < loopMax; i++)
        {
            fs += string.Format("{0}", fires[i]);
            ws += string.Format("{0}", waters[i]);
            ls += string.Format("{0}", lights[i]);
            xs += string.Format("{0}", winds[i]);
        }

        param.Add("method", "Update");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("FireSkills", fs);
        param.Add("WaterSkills", ws);
        param.Add("LightingSkills", ls);
        param.Add("WindSkills", xs);

        Post(strSkillCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// No user ID is sent, matching Load_From_Server_HWIGState, which also reads without one. Both
    /// values are decrypted from their obscured form at call time.
    /// </summary>
    public void Update_To_Server_HWIGState(ObscuredString _name, ObscuredInt _state, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "ItsMine");
        param.Add("Name", _name.GetDecrypted());
        param.Add("State", _state.GetDecrypted());

        Post(strPresentInGameCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    /// <summary>
    /// Same name/date encoding as Insert_In_Server_UserADDate, sent under the UpdateADDate action.
    /// </summary>
    public void Update_To_Server_UserADDate(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string _str = "";
        for (int i = 0; i < CustomADDateUser.strADDateName.Length; i++)
        {
            string paramName = CustomADDateUser.strADDateName[i];

            DateTime paramData = CustomADDateUser.Instance.Get(paramName);

            _str += string.Format("{0}/{1}", paramName, paramData.ToString("yyyy-MM-dd HH:mm:ss"));

            if (i < CustomADDateUser.strADDateName.Length - 1)
            {
                _str += ",";
            }
        }

        param.Add("method", "UpdateADDate");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("Params", _str);

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //---------------------------------------------
    public void Reflesh_To_Server_UserPostBox(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        List<Post_Cell> items = new List<Post_Cell>();
        foreach (var c in AppData.liPosts)
        {
            items.Add(
                new Post_Cell()
                {
                    IsRecv = c.Value.bRecv == true ? 1 : 0,
                    Sender = c.Value.strSender,
                    Reciver = c.Value.strReciver,
                    Body = c.Value.strBody,
                    Present = c.Value.present,
                    RecvDate = c.Value.RecvTime,
                    MaxDate = c.Value.MaxTime
                }
            );
        }

        // Keeps only entries not yet received, oldest first by RecvDate, so received mail is left
        // out of what the server gets.
        items = items.Where(c => c.IsRecv == 0).OrderBy(c => DateTime.Parse(c.RecvDate)).ToList();


        param.Add("method", "RefleshUserPostBox");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("Items", items);

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //----------------------------------------------------------------------
    public void Load_From_Server_UserInfomation(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("method", "View");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                // The parser fills AppData and saves it locally through DataSave before _after
                // runs. On an error reply nothing is changed, but _after still runs.
                StringToUserInfomation(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Load_From_Server_NormalStageClear(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "Load");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strNormalStageSstageCtrlURL, param
            , (str) => {
                // Writes stage states, stars and present counts into AppData before _after runs.
                StringToNormalStageClear(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Load_From_Server_UserInfomation_By_SocialLogin(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "FromSocial");
        // Looks the account up by social ID alone. On a match, the parser replaces the local user
        // ID and every stored field.
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                StringToUserInfomationBySocial(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Load_From_Server_UserSkillState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "Load");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strSkillCtrlURL, param
            , (str) => {
                // Sets all twenty skill states in AppData before _after runs.
                StringToUserSkillState(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Load_From_Server_UserHiddenStatusState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "LoadHiddenStatusState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                // Applies the stored hidden status values to HiddenStatus.Instance before _after
                // runs.
                StringToHiddenStatusState(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Load_From_Server_HWIGState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // No user ID is sent. The reply lists every named state, and all of them are copied into
        // AppData.dicHWIGState.
        param.Add("method", "Load");

        Post(strPresentInGameCtrlURL, param
            , (str) => {
                StringToHPresentState(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Set_To_Server_DailyState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string str_state = "";
        for (int i = 0; i < AppData.liDayChecks.Count; i++)
        {
            str_state += string.Format("{0}", AppData.liDayChecks[i]);
        }

        // Sends the same fields as Update_To_Server_DailyState under the SetDailyState action.
        // Save_In_Server_UserInfomation ends its chain with this call.
        param.Add("method", "SetDailyState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("DailyLoopCount", AppData.nDailyLoopCount.GetDecrypted());
        param.Add("State", str_state);
        param.Add("PrevDate", AppData.FuckingDateFormat(AppData.strPrevCheckedDate.GetDecrypted()));

        Post(strDailyCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Set_To_Server_SpecialDailyState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        string str_state = "";
        for (int i = 0; i < AppData.liSpecialDayChecks.Count; i++)
        {
            str_state += string.Format("{0}", AppData.liSpecialDayChecks[i]);
        }

        param.Add("method", "SetSpecialDailyState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("State", str_state);
        // Also sends the special daily start date, which Update_To_Server_SpecialDailyState leaves
        // out.
        param.Add("StartDate", AppData.FuckingDateFormat(AppData.strSpecialDailyStartDate.GetDecrypted()));
        param.Add("PrevDate", AppData.FuckingDateFormat(AppData.strSpecialDailyDate.GetDecrypted()));

        Post(strDailyCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_UserADDate(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        // Fetches the stored ad dates and applies each one to CustomADDateUser.
        // Check_To_Server_HaveUserADDate uses the same action but only tests whether a row exists.
        param.Add("method", "ViewADDate");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                StringToUserADDate(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //----------------------------------------------------------------------
    public void Get_From_Server_Weapon(int _min, int _max, int _type, Getter _get, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // Asks the shop endpoint for one item code, given an index range and a type. The parser
        // stores the code in Server_Result as an int.
        param.Add("method", "GetWeapon");
        param.Add("Arr_min", _min);
        param.Add("Arr_max", _max);
        param.Add("Type", _type);

        Post(strRandomShopContentCtrlURL, param
            , (str) => {
                // On an error reply StringToItemCode returns without touching Server_Result, so
                // _get receives whatever value the previous parser left there.
                StringToItemCode(str);
                // _get is required here: it is invoked without a null check.
                _get(Server_Result);
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_Cloth(int _min, int _max, int _type, Getter _get, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // Same flow as Get_From_Server_Weapon, using the GetCloth action.
        param.Add("method", "GetCloth");
        param.Add("Arr_min", _min);
        param.Add("Arr_max", _max);
        param.Add("Type", _type);

        Post(strRandomShopContentCtrlURL, param
            , (str) => {
                StringToItemCode(str);
                _get(Server_Result);
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_Pet(int pet_productid, Getter _get, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetPet");
        param.Add("Pet_ProductID", pet_productid);

        Post(strRandomShopContentCtrlURL, param
            , (str) => {
                // StringToPetCode expects a JSON array and takes its first row, whereas the weapon
                // and cloth parser expects a single object.
                StringToPetCode(str);
                _get(Server_Result);
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_Weapons(int _min, int _max, int _type, Getter _get, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetManyWeapon");
        param.Add("Arr_min", _min);
        param.Add("Arr_max", _max);
        param.Add("Type", _type);

        Post(strRandomShopContentCtrlURL, param
            , (str) => {
                // Server_Result becomes a List<int> of every returned ProductID, in reply order.
                StringToItemCodes(str);
                _get(Server_Result);
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_Clothes(int _min, int _max, int _type, Getter _get, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetManyCloth");
        param.Add("Arr_min", _min);
        param.Add("Arr_max", _max);
        param.Add("Type", _type);

        Post(strRandomShopContentCtrlURL, param
            , (str) => {
                // Same list result as the weapon batch, using the GetManyCloth action.
                StringToItemCodes(str);
                _get(Server_Result);
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_ItemDBs(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetAllData");

        Post(strItemTableCtrlURL, param
            , (str) => {
                // The parsed rows are copied into ItemData.dicItemDB by a coroutine that does all
                // its work before its first yield, so the table is filled by the time _after runs.
                StringToItemDBs(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_ItemDB(int _id, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetData");
        param.Add("ProductID", _id);

        Post(strItemTableCtrlURL, param
            , (str) => {
                // Adds or replaces a single item entry before _after runs.
                StringToItemDB(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_MyInventory(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "ViewInventory");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strUserItemInventoryCtrlURL, param
            , (str) => {
                // StringToInven replaces the local inventory with the server's rows. An error
                // reply leaves the local inventory as it was.
                StringToInven(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_MyPostList(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetMyPostList");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                // Unreceived posts are added to AppData.liPosts without clearing it first. Calling
                // this twice therefore adds the same posts again, under later times.
                StringToPostList(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_GamePostList(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetGamePost");

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                // Game-wide posts are filtered by the last post check date and the account
                // creation date before being added to liPosts.
                StringToGamePostList(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_PVPEnemyInfo(Getter _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetPVPEnemyInfo");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        param.Add("PVPRank", (int)(AppData.ePVPRanking));
        param.Add("RankPoint", AppData.nRankPoint.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                // The parser picks one random candidate from the reply, and Server_Result becomes
                // a PvPAICtrl built from it, or null.
                StringToPVPEnemyUserInfomation(str);
                if (_after != null)
                {
                    _after(Server_Result);
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //----------------------------------------------------------------------
    public void Get_From_Server_ArchiveDatas(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetAllArchives");

        Post(strArchiveCtrlURL, param
            , (str) => {
                // On an error reply the parser falls back to ArchiveDatas.LoadFromLocal, and
                // _after still runs, so callers cannot tell server data from the local fallback.
                StringToArchiveDatas(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_UserArchiveStates(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // Run this after the archive definitions are loaded: states are applied only to archive
        // IDs already in dicArchs, and the others are skipped.
        param.Add("method", "GetUserArchiveStates");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strArchiveCtrlURL, param
            , (str) => {
                StringToUserArchiveStates(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_UserArchiveParams(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // Loaded params are merged into dicArchiveParams: names already present are overwritten
        // and new names are added.
        param.Add("method", "GetUserArchiveParams");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strArchiveCtrlURL, param
            , (str) => {
                StringToUserArchiveParams(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //----------------------------------------------------------------------
    public void Get_From_Server_UserPVPRank(Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetRank_PVP");

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                // The reply is the whole PVP ranking. The parser finds the current user and hands
                // over their position as a percentage of all ranked users, or null if the user is
                // absent.
                StringToUserPVPRank(str);
                if (_getter != null)
                {
                    _getter(Server_Result);
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_UserWorldBossRank(Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // Same GetRank_WorldBoss action as Get_From_Server_WorldBossRank, but this one yields the
        // player's own percentage instead of the top list.
        param.Add("method", "GetRank_WorldBoss");

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                StringToUserWBRank(str);
                if (_getter != null)
                {
                    _getter(Server_Result);
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_UserCount(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("method", "GetUserCount");

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                // The parser stores the raw "count(*)" value in Server_Result. This request's
                // callback takes no argument.
                StringToUserCount(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //----------------------------------------------------------------------
    public void Get_From_Server_WorldBossRank(Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetRank_WorldBoss");

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                // Server_Result becomes a list of the first tenth of the returned rows, at least
                // one row, in reply order.
                StringToWBRanks(str);
                if (_getter != null)
                {
                    _getter(Server_Result);
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //----------------------------------------------------------------------
    public void Get_From_Server_KSTTime(Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetTime");

        Post(strCommonCtrlURL, param
            , (str) => {
                // Server_Result becomes the first element of the reply array converted to a
                // string, or null on an error reply.
                StringToKST(str);
                if (_getter != null)
                {
                    _getter(Server_Result);
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_DailyState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetDailyState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strDailyCtrlURL, param
            , (str) => {
                // Restores the loop count, the day-check digits and the previous check date into
                // AppData before _after runs.
                StringToDailySatate(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_SpecialDailyState(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetSpecialDailyState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strDailyCtrlURL, param
            , (str) => {
                // Restores the special day-check digits and both special dates into AppData before
                // _after runs.
                StringToSpecialDailySatate(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //----------------------------------------------------------------------
    public void Get_From_Server_FirstDailyPresent(int _day, Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetFirstDailyPresent");
        param.Add("Day", _day);

        Post(strDailyCtrlURL, param
            , (str) => {
                // Server_Result becomes a two-element string array holding the present ID and then
                // the present count.
                StringToDailyPresent(str);
                if (_getter != null)
                {
                    _getter(Server_Result);
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_DailyPresent(int _day, Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetDailyPresent");
        param.Add("Day", _day);

        Post(strDailyCtrlURL, param
            , (str) => {
                // Same reply shape as the first-daily request, for the regular daily table.
                StringToDailyPresent(str);
                if (_getter != null)
                {
                    _getter(Server_Result);
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_FirstDailyPresentList(Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetAllFirstDailyPresent");

        Post(strDailyCtrlURL, param
            , (str) => {
                // Server_Result becomes a list of [present ID, count] pairs, one per row.
                StringToAllDailyPresent(str);
                if (_getter != null)
                {
                    _getter(Server_Result);
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Get_From_Server_DailyPresentList(Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetAllDailyPresent");

        Post(strDailyCtrlURL, param
            , (str) => {
                // Same list shape as the first-daily list, for the regular daily table.
                StringToAllDailyPresent(str);
                if (_getter != null)
                {
                    _getter(Server_Result);
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //----------------------------------------------------------------------
    public void Get_From_Server_UserPostBoxCell(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetUserPostBox");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                // Rebuilds AppData.liPosts from the stored post box, clearing it first.
                StringToUserPostBox(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //----------------------------------------------------------------------

    public void Get_From_Server_UserPetDatas(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "GetPetInfos");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strUserInfomationCtrlURL, param
            , (str) => {
                // Each returned pet record is written into AppData under its pet name.
                StringToUserPetDatas(str);
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    //----------------------------------------------------------------------
    public void Check_To_Server_MyPostList(ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        // Only the user ID is sent with SetMyPost. The reply text is not read.
        param.Add("method", "SetMyPost");
        param.Add("UserID", AppData.strUserID.GetDecrypted());

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Check_To_Server_PostList(int _idx, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "SetPost");
        param.Add("UserID", AppData.strUserID.GetDecrypted());
        // Sends a single post ID with the user ID, so one post is addressed instead of the whole
        // list.
        param.Add("PostID", _idx);

        Post(strPostOfficeCtrlURL, param
            , (str) => {
                if (_after != null)
                {
                    _after();
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Check_To_Server_DuplicateNickname(ObscuredString _nick,  Action<bool>_check, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "IsDuplicateNickname");
        param.Add("Nickname", _nick.GetDecrypted());


        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_check != null)
                {
                    // _check gets true when the nickname already exists and false when it does
                    // not. An error reply also gives false, so it looks the same as a free name.
                    _check(StringToCheckDuplicateNick(str));
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Check_To_Server_FindSocial(ObscuredString _social, Action<bool> _check, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "FindSocialID");
        param.Add("SocialID", AppData.strSocialID.GetDecrypted());


        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_check != null)
                {
                    // On a match the parser also sets AppData.bIsServer and AppData.strUserID
                    // before _check(true) runs.
                    _check(StringToCheckSocialID(str));
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Check_To_Server_ReLocalDailyState(Action<bool> _check, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "IsReLocalDailyState");
        param.Add("UserID", AppData.strUserID.GetDecrypted());


        Post(strDailyCtrlURL, param
            , (str) => {
                if (_check != null)
                {
                    // True when the daily endpoint returns at least one row for this user.
                    _check(StringToCheckRelocalDailyState(str));
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }

    public void Check_To_Server_HaveUserADDate(Action<bool> _check, ActionAfterFailed _failed)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("method", "ViewADDate");
        param.Add("UserID", AppData.strUserID.GetDecrypted());


        Post(strUserInfomationCtrlURL, param
            , (str) => {
                if (_check != null)
                {
                    // Same ViewADDate action as Get_From_Server_UserADDate, but it only tests
                    // whether any row came back and applies nothing.
                    _check(StringToCheckHaveUserADDate(str));
                }
                return;
            }, () => {
                if (_failed != null)
                {
                    _failed();
                }
                return;
            }
        );
    }
    //-----------------------------------------------------------------------------------------------
    public bool StringToCheckDuplicateNick(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return false;
        }

        // A JSON array is expected. Any non-empty array counts as a taken nickname, and the row
        // contents are not inspected.
        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        if (json.Length == 0)
        {
            //없는 닉네임.
            return false;
        }

        //있는 닉네임.
        return true;
    }

    public bool StringToCheckSocialID(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return false;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        if (json.Length != 0)
        {
            //있는 거면.
            Dictionary<string, object> js = json[0];

            // Only the first row is used. Both AppData fields are overwritten before true is
            // returned.
            AppData.bIsServer = Convert.ToInt32(js["InServer"]) == 1 ? true : false;
            AppData.strUserID = Convert.ToString(js["UserID"]);

            return true;
        }

        //없는 아이디.
        return false;
    }

    public bool StringToCheckRelocalDailyState(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return false;
        }

        // Only the number of rows matters; their content is never read.
        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        if (json.Length != 0)
        {
            //그냥 있는 유저이기만 하면 됨.
            return true;
        }

        return false;
    }

    public bool StringToCheckHaveUserADDate(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return false;
        }

        // Same row-count test as the daily check, applied to the ad-date reply.
        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        if (json.Length != 0)
        {
            //그냥 있는 유저이기만 하면 됨.
            return true;
        }

        return false;
    }

    public void StringToUserInfomation(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Uses only the first row of the array. An empty array throws IndexOutOfRangeException,
        // and a missing key throws KeyNotFoundException part-way through the assignments, leaving
        // AppData partly updated.
        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        AppData.strUserID = Convert.ToString(json["UserID"]);
        AppData.bTutorial = Convert.ToInt32(json["Tutorial"]) == 1 ? true : false;
        AppData.bAddSkillSlot2 = Convert.ToInt32(json["AddSkillSlot2"]) == 1 ? true : false;
        AppData.bOpenSkillADSlot = Convert.ToInt32(json["OpenSkillADSlot"]) == 1 ? true : false;
        // The rank integer is cast directly to PVP_RANK, so a number outside the enum's defined
        // values is kept as it is.
        AppData.ePVPRanking = (AppData.PVP_RANK)Convert.ToInt32(json["PVPRank"]);
        AppData.nRankPoint = Convert.ToInt32(json["RankPoint"]);
        AppData.nCoin = Convert.ToInt32(json["Coin"]);
        AppData.nRuby = Convert.ToInt32(json["Ruby"]);
        AppData.nRoon = Convert.ToInt32(json["Loon"]);
        AppData.nRevolutionStone = Convert.ToInt32(json["RevolutionStone"]);
        AppData.nPVPWins = Convert.ToInt32(json["Wins"]);
        AppData.nPVPDraws = Convert.ToInt32(json["Draws"]);
        AppData.nPVPLoses = Convert.ToInt32(json["Loses"]);
        AppData.nStatusPoint = Convert.ToInt32(json["StatusPoint"]);
        AppData.nStatusAttackPointStep = Convert.ToInt32(json["StatusAttackPointStep"]);
        AppData.nStatusCriticalStep = Convert.ToInt32(json["StatusCriticalStep"]);
        AppData.nStatusHPStep = Convert.ToInt32(json["StatusHPStep"]);
        AppData.nUpgradeRunSpeedStep = Convert.ToInt32(json["UpgradeRunSpeedStep"]);
        AppData.nUpgradeMpRetentionStep = Convert.ToInt32(json["UpgradeMPRetentionStep"]);
        AppData.nUpgradeBlinkCoolStep = Convert.ToInt32(json["UpgradeBlinkCoolStep"]);
        AppData.nUpgradeGoldStep = Convert.ToInt32(json["UpgradeGoldRatioStep"]);
        AppData.nUpgradeRangeStep = Convert.ToInt32(json["UpgradeRangeStep"]);
        AppData.nUpgradeHPPotionStep = Convert.ToInt32(json["UpgradeHPPotionStep"]);
        AppData.nUpgradeReloadStep = Convert.ToInt32(json["UpgradeReloadStep"]);
        AppData.strNickName = Convert.ToString(json["Nickname"]);
        AppData.strSkillSlot1 = Convert.ToString(json["SkillSlot1"]);
        AppData.strSkillSlot2 = Convert.ToString(json["SkillSlot2"]);
        AppData.strSkillSlot3 = Convert.ToString(json["SkillSlot3"]);
        AppData.strSkillSlot4 = Convert.ToString(json["SkillSlot4"]);
        AppData.strSkillSlot5 = Convert.ToString(json["SkillSlot5"]);
        AppData.strSkillSlot6 = Convert.ToString(json["SkillSlot6"]);
        AppData.nWeapon = Convert.ToInt32(json["WeaponSlot"]);
        AppData.nCloth = Convert.ToInt32(json["ClothSlot"]);
        AppData.nPet = Convert.ToInt32(json["PetSlot"]);
        AppData.nWeapon_Idx = Convert.ToInt32(json["Weapon_Idx"]);
        AppData.nCloth_Idx = Convert.ToInt32(json["Cloth_Idx"]);
        AppData.nPet_Idx = Convert.ToInt32(json["Pet_Idx"]);
        AppData.fDamageToWorldBoss = ((float)Convert.ToDouble(json["DamageToWorldBoss"]));
        AppData.fDamageToLoonGolem = ((float)Convert.ToDouble(json["DamageToLoonGolem"]));
        AppData.strSocialID = Convert.ToString(json["SocialID"]);
        AppData.nWeaponCard = Convert.ToInt32(json["WeaponCard"]);
        AppData.nClothCard = Convert.ToInt32(json["ClothCard"]);
        AppData.nPetCard = Convert.ToInt32(json["PetCard"]);
        AppData.nClothNormalCard = Convert.ToInt32(json["ClothNormalCard"]);
        AppData.nWeaponNormalCard = Convert.ToInt32(json["WeaponNormalCard"]);
        AppData.nDailyPackOffset = Convert.ToInt32(json["DailyPackOffset"]);
        AppData.nOpenPackageState = Convert.ToInt32(json["OpenPackageState"]);
        // The lobby gold date is shifted by minus nine hours right away. The pack and create dates
        // are shifted below, after first being stored as strings.
        AppData.Lobby_Double_Gold_Date = Convert.ToDateTime(json["LobbyDoubleGoldDate"]).AddHours(-9);
        AppData.strDailyPackState = Convert.ToString(json["DailyPackState"]);
        AppData.strDailyPackPrevGetDate = Convert.ToString(json["DailyPackPrevGetDate"]);
        AppData.nCurrOffGoldCount = Convert.ToInt32(json["CurrOffGoldCount"]);
        AppData.nMaxOffGoldCount = Convert.ToInt32(json["MaxOffGoldCount"]);
        AppData.strCreateDate = Convert.ToString(json["CreateDate"]);

        // dicSteps mirrors the seven upgrade step values under shorter keys and is refreshed here
        // on every load.
        AppData.dicSteps["RunSpeedStep"] = AppData.nUpgradeRunSpeedStep;
        AppData.dicSteps["MPRetentionStep"] = AppData.nUpgradeMpRetentionStep;
        AppData.dicSteps["BlinkCoolStep"] = AppData.nUpgradeBlinkCoolStep;
        AppData.dicSteps["GoldStep"] = AppData.nUpgradeGoldStep;
        AppData.dicSteps["RangeStep"] = AppData.nUpgradeRangeStep;
        AppData.dicSteps["HPPotionStep"] = AppData.nUpgradeHPPotionStep;
        AppData.dicSteps["ReloadStep"] = AppData.nUpgradeReloadStep;

        // The two date strings just stored are parsed back, shifted by minus nine hours and stored
        // again as yyyy-MM-dd HH:mm:ss. For example, 03:00 becomes 18:00 on the previous day.
        DateTime packDate = DateTime.Parse(AppData.strDailyPackPrevGetDate.GetDecrypted()).AddHours(-9);
        DateTime createDate = DateTime.Parse(AppData.strCreateDate.GetDecrypted()).AddHours(-9);

        AppData.strDailyPackPrevGetDate = (packDate.ToString("yyyy-MM-dd HH:mm:ss"));
        AppData.strCreateDate = (createDate.ToString("yyyy-MM-dd HH:mm:ss"));

        // DataSave persists the refreshed AppData locally once every field is set.
        AppData.DataSave();
    }

    public void StringToPVPEnemyUserInfomation(string _str)
    {
        // Server_Result is cleared first, so an error reply or an empty candidate list hands null
        // to the Getter.
        Server_Result = null;

        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        if (json.Length == 0)
        {
            return;
        }

        // One candidate row is chosen at random. Random.Range with int arguments excludes the
        // upper bound, so every index from 0 to Length-1 can be chosen.
        Dictionary<string, object> currJson = json[UnityEngine.Random.Range(0, json.Length)];


        // The AI settings are derived from the opponent's rank points; its equipment, skills and
        // step levels are then copied from the row.
        PvPAICtrl _ctrl = new PvPAICtrl();

        var rank = (AppData.PVP_RANK)Convert.ToInt32(currJson["PVPRank"]);
        var rankPoint = Convert.ToInt32(currJson["RankPoint"]);

        // Mathf.Lerp clamps its factor to 0..1, so 4500 points or more give the end values. For
        // example, 2250 points give factor 0.5: check ratio 5.5 (going from 10 down to 1) and
        // strategic step (int)5.0 = 5.
        _ctrl.fAICheckRatio = Mathf.Lerp(10.0f, 1.0f, ((float)rankPoint / 4500.0f));
        _ctrl.nStrategicStep = (int)Mathf.Lerp(0.0f, 10.0f, ((float)rankPoint / 4500.0f));

        // The tier bands rely on PVP_RANK's numeric order, and each band lerps positiveness and
        // deliberation over its own point scale. For example, a rank at or below DA with 1000
        // points gives factor 0.5, positiveness (int)7.0 = 7 and deliberation (int)3.5 = 3.
        if (rank <= AppData.PVP_RANK.DA)
        {
            _ctrl.nPositivenessStep = (int)Mathf.Lerp(6.0f, 8.0f, ((float)rankPoint / 2000.0f));
            _ctrl.nDeliberationStep = (int)Mathf.Lerp(3.0f, 4.0f, ((float)rankPoint / 2000.0f));
        }
        else if (AppData.PVP_RANK.DA < rank && rank <= AppData.PVP_RANK.SA)
        {
            // The middle band scales by 3500 points. For example, 1750 points give factor 0.5,
            // positiveness (int)6.5 = 6 and deliberation (int)5.0 = 5.
            _ctrl.nPositivenessStep = (int)Mathf.Lerp(6.0f, 7.0f, ((float)rankPoint / 3500.0f));
            _ctrl.nDeliberationStep = (int)Mathf.Lerp(4.0f, 6.0f, ((float)rankPoint / 3500.0f));
        }
        else if (AppData.PVP_RANK.SA < rank && rank <= AppData.PVP_RANK.SSA)
        {
            // Scales by 4000 points, so 2000 points give positiveness 7 and deliberation (int)6.5
            // = 6.
            _ctrl.nPositivenessStep = (int)Mathf.Lerp(6.0f, 8.0f, ((float)rankPoint / 4000.0f));
            _ctrl.nDeliberationStep = (int)Mathf.Lerp(6.0f, 7.0f, ((float)rankPoint / 4000.0f));
        }
        else if (AppData.PVP_RANK.SSA < rank && rank <= AppData.PVP_RANK.EX)
        {
            // The top lerped band uses 4500 points, the same scale as the strategic step, so both
            // reach their maximum together.
            _ctrl.nPositivenessStep = (int)Mathf.Lerp(7.0f, 10.0f, ((float)rankPoint / 4500.0f));
            _ctrl.nDeliberationStep = (int)Mathf.Lerp(7.0f, 10.0f, ((float)rankPoint / 4500.0f));
        }
        else if (AppData.PVP_RANK.EX < rank)
        {
            // Above EX every step is fixed at 10, overriding the strategic step computed earlier.
            // The check ratio keeps its lerped value.
            _ctrl.nDeliberationStep = 10;
            _ctrl.nPositivenessStep = 10;
            _ctrl.nStrategicStep = 10;
        }

        // Equipment slots are item IDs only. No inventory indices are copied for the opponent.
        _ctrl.nWeapon = Convert.ToInt32(currJson["WeaponSlot"]);
        _ctrl.nCloth = Convert.ToInt32(currJson["ClothSlot"]);
        _ctrl.nPet = Convert.ToInt32(currJson["PetSlot"]);

        _ctrl.strSkill1 = Convert.ToString(currJson["SkillSlot1"]);
        _ctrl.strSkill2 = Convert.ToString(currJson["SkillSlot2"]);
        _ctrl.strSkill3 = Convert.ToString(currJson["SkillSlot3"]);
        _ctrl.strSkill4 = Convert.ToString(currJson["SkillSlot4"]);
        _ctrl.strSkill5 = Convert.ToString(currJson["SkillSlot5"]);
        _ctrl.strSkill6 = Convert.ToString(currJson["SkillSlot6"]);

        _ctrl.nAttackPointStep = Convert.ToInt32(currJson["StatusAttackPointStep"]);
        _ctrl.nCriticalStep = Convert.ToInt32(currJson["StatusCriticalStep"]);
        _ctrl.nHPStep = Convert.ToInt32(currJson["StatusHPStep"]);
        _ctrl.nRunSpeedStep = Convert.ToInt32(currJson["UpgradeRunSpeedStep"]);
        _ctrl.nMPRetetionStep = Convert.ToInt32(currJson["UpgradeMPRetentionStep"]);
        _ctrl.nBlinkCoolStep = Convert.ToInt32(currJson["UpgradeBlinkCoolStep"]);
        _ctrl.nRangeStep = Convert.ToInt32(currJson["UpgradeRangeStep"]);
        _ctrl.nReloadStep = Convert.ToInt32(currJson["UpgradeReloadStep"]);
        _ctrl.nRankPoint = Convert.ToInt32(currJson["RankPoint"]);

        // Set only once every field has been read. A missing key throws before this line, leaving
        // Server_Result null.
        Server_Result = _ctrl;
    }

    public void StringToNormalStageClear(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Reads "State", "Stars" and "PresentCounts" from the first row. State and Stars must each
        // hold at least nMaxStageNum characters, or indexing throws IndexOutOfRangeException.
        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);


        string _state = Convert.ToString(json[0]["State"]);
        string _star = Convert.ToString(json[0]["Stars"]);
        string _present = Convert.ToString(json[0]["PresentCounts"]);
        // _presentIdx advances only when a present character is consumed, so the presents string
        // is read in order, one character per qualifying stage.
        int _presentIdx = 0;

        for (int i = 0; i < (int)AppData.nMaxStageNum; i++)
        {
            string _substate = _state[i].ToString();
            string _substar = _star[i].ToString();
            // Qualifying stages are the same ones the update path writes presents for: stage >= 10
            // with a world that is a multiple of ten. Once the string is used up, an empty string
            // is produced, and it parses as 0.
            string _subpresent = (i + 1 >= 10 && ((i + 1) / 10) % 10 == 0 && _presentIdx < _present.Length) ? _present[_presentIdx++].ToString() : "";

            int _nstate = 0;
            int _nstar = 0;
            int _npres = 0;

            // A non-digit character falls back to 0 instead of throwing.
            if (!int.TryParse(_substate, out _nstate))
            {
                _nstate = 0;
            }

            if (!int.TryParse(_substar, out _nstar))
            {
                _nstar = 0;
            }

            if (!int.TryParse(_subpresent, out _npres))
            {
                _npres = 0;
            }

            int nStage = i + 1;
            int nWorld = nStage / 10;
            int nChapter = nWorld / 10;
            AppData.SetStageStage(nStage, _nstate);
            AppData.SetStageStar(nStage, _nstar);

            // Within one chapter the count is set once per qualifying stage, so the last of those
            // ten stages decides the stored value.
            if (nStage >= 10 && nWorld % 10 == 0)
            {
                AppData.SetStarPresentCount(nChapter, _npres);
            }
        }

        // Stage 1 is forced to state 1 when the server had 0, so a fresh account always has the
        // first stage set.
        if (AppData.GetStageState(1) == 0)
        {
            AppData.SetStageStage(1, 1);
        }
    }

    public void StringToItemCode(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Expects a single JSON object with a ProductID. The value goes into Server_Result as an
        // int.
        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(_str);

        Server_Result = Convert.ToInt32(json["ProductID"]);
    }

    public void StringToPetCode(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Array form: the first row's ProductID is used, and an empty array throws.
        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        Server_Result = Convert.ToInt32(json["ProductID"]);
    }

    public void StringToItemCodes(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Each row must have a ProductID. A missing key throws, and Server_Result then keeps its
        // earlier value.
        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        List<int> list = new List<int>();

        for (int i = 0; i < json.Length; i++)
        {
            Dictionary<string, object> js = json[i];

            list.Add(Convert.ToInt32(js["ProductID"]));
        }

        // An empty array yields an empty list rather than null.
        Server_Result = list;
    }

    public void StringToItemDBs(string _str)
    {

        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        // Hands the rows to InsertItemInLocalDB, which fills the item table before this call
        // returns.
        StartCoroutine(InsertItemInLocalDB(json));
    }

    public void StringToItemDB(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Uses the first row only. Unlike the bulk load, fCritical is not read here and keeps
        // ItemData's default.
        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        ItemData _data = new ItemData()
        {
            eType = (ItemData.ItemType)Convert.ToInt32(json["ProductType"]),
            nProductID = Convert.ToInt32(json["ProductID"]),
            nPrice = Convert.ToInt32(json["ProductPrice"]),
            nLevel = Convert.ToInt32(json["ProductLevel"]),
            fAttack = ((float)Convert.ToDouble(json["AttackPoint"])),
            fMaxHP = ((float)Convert.ToDouble(json["MaxHPPoint"])),
            strName = Convert.ToString(json["ProductName"])
        };

        // Adds or replaces the entry for this product ID, so repeated loads keep one entry per ID.
        if (!ItemData.dicItemDB.ContainsKey(_data.nProductID))
        {
            ItemData.dicItemDB.Add(_data.nProductID, _data);
        }
        else
        {
            ItemData.dicItemDB[_data.nProductID] = _data;
        }
    }

    public void StringToInven(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        // When parsing yields an array, both local stores are cleared before being refilled, so
        // the server's list fully replaces the local one.
        if (json != null)
        {
            // dicItemState is cleared together with liInven, so items held before this load but
            // missing from the reply lose their owned state.
            AppData.dicItemState.Clear();
            ItemStates.liInven.Clear();
            for (int i = 0; i < json.Length; ++i)
            {
                Dictionary<string, object> js = json[i];

                int nidx = Convert.ToInt32(js["ItemIdx"]);
                int nid = Convert.ToInt32(js["ItemID"]);
                int up = Convert.ToInt32(js["ItemUpgrade"]);
                int nCount = Convert.ToInt32(js["ItemCount"]);
                float crit = (float)Convert.ToDouble(js["ItemCritical"]);
                string uid = Convert.ToString(js["UserID"]);

                // ItemGetDate must be a value Convert.ToDateTime can read, or the load stops
                // part-way after the stores were cleared.
                DateTime dtget = Convert.ToDateTime(js["ItemGetDate"]);

                // The server time is shifted forward nine hours before being stored as a string,
                // the opposite direction of the shift in the user-info loaders.
                dtget = dtget.AddHours(9);

                string _dt = dtget.ToString("yyyy-MM-dd HH:mm:ss");

                UserInventory.Inventory.InventoryCell cell = new UserInventory.Inventory.InventoryCell()
                {
                    nIdx = nidx,
                    nID = nid,
                    Upgrade = up,
                    nCount = nCount,
                    Critical = crit,
                    UserID = uid,
                    dtGet = _dt
                };

                // Owned state 0 is raised to 1 as each item is read. GetItemData must return data
                // for every ID in the reply, because its name is read directly here.
                if (AppData.GetItemState((string)AppData.GetItemData(nid).strName) == 0)
                {
                    AppData.SetItemState((string)AppData.GetItemData(nid).strName, 1);
                }

                ItemStates.liInven.Add(cell);
            }

            // Sorted by index, ascending, after loading, matching the order the save calls send.
            ItemStates.liInven = ItemStates.liInven.OrderBy(c => c.nIdx).ToList();

            // A second pass sets every owned item's state to 1 again, this time skipping IDs that
            // have no item data.
            for (int i = 0; i < ItemStates.liInven.Count; i++)
            {
                var idata = AppData.GetItemData(ItemStates.liInven[i].nID);
                if (idata != null)
                {
                    AppData.SetItemState((string)idata.strName, 1);
                }
            }
        }
    }

    public void StringToPostList(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        if (json != null)
        {
            for (int i = 0; i < json.Length; ++i)
            {
                Dictionary<string, object> js = json[i];

                // PostID is kept as the local index. Convert.ToBoolean accepts a JSON boolean, or
                // a number where any non-zero value is true.
                int _number_tic = Convert.ToInt32(js["PostID"]);
                bool _bRecv = Convert.ToBoolean(js["IsRecv"]);
                string _sender = Convert.ToString(js["Sender"]);
                string _reciver = Convert.ToString(js["Reciver"]);
                string _body = Convert.ToString(js["Body"]);
                string _present = Convert.ToString(js["Present"]);
                

                // The receive time is the moment of loading, not a server date, and each post
                // expires seven days after it.
                DateTime _time = GameTime.Now;
                DateTime _max_time = _time.AddDays(7);

                // Only unreceived posts are added; received ones are dropped locally.
                if (!_bRecv)
                {
                    PostBox.PostDatas.PostData _data = new PostBox.PostDatas.PostData();
                    _data.nIdx = _number_tic;
                    _data.bRecv = _bRecv;
                    _data.strSender = _sender;
                    _data.strReciver = _reciver;
                    _data.strBody = _body;
                    _data.present = _present;
                    _data.RecvTime = _time.ToString("yyyy-MM-dd HH:mm:ss");
                    _data.MaxTime = _max_time.ToString("yyyy-MM-dd HH:mm:ss");

                    // liPosts is keyed by time, so on a clash this post moves one minute later
                    // until the key is free, and its expiry moves with it. For example, three
                    // posts loaded at 12:00 get 12:00, 12:01 and 12:02.
                    while (AppData.liPosts.ContainsKey(_time))
                    {
                        _time = _time.AddMinutes(1);
                        _max_time = _time.AddDays(7);

                        _data.RecvTime = _time.ToString("yyyy-MM-dd HH:mm:ss");
                        _data.MaxTime = _max_time.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    AppData.liPosts.Add(_time, _data);
                }
            }
        }
    }

    public void StringToGamePostList(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        if (json != null)
        {
            // Both dates come from AppData strings and are parsed once for the whole list. An
            // unparseable value throws before any row is read.
            DateTime prevDate = DateTime.Parse(AppData.strPrevGamePostCheckDate.GetDecrypted());
            DateTime CreateDate = DateTime.Parse(AppData.strCreateDate.GetDecrypted());
            for (int i = 0; i < json.Length; ++i)
            {
                Dictionary<string, object> js = json[i];

                int _number_tic = Convert.ToInt32(js["PostID"]);
                bool _bRecv = Convert.ToBoolean(js["IsRecv"]);
                string _sender = Convert.ToString(js["Sender"]);
                // Game-wide posts have no receiver of their own, so the current user's ID is
                // filled in.
                string _reciver = AppData.strUserID.GetDecrypted();
                string _body = Convert.ToString(js["Body"]);
                string _present = Convert.ToString(js["Present"]);

                DateTime _time = GameTime.Now;
                DateTime _max_time = _time.AddDays(7);

                // The server's create and expire dates are shifted by minus nine hours. A post is
                // kept when it was created after the last post check and not before the account's
                // creation, and when the current time is still before its expiry. For example, a
                // post created after the last check but expiring an hour ago is skipped.
                DateTime _dbCreateTime = DateTime.Parse(Convert.ToString(js["CreateDate"])).AddHours(-9);
                DateTime _dbExpireTime = DateTime.Parse(Convert.ToString(js["ExpireDate"])).AddHours(-9);

                //유저가 해당 메세지를 만들었던 시간 전이면 보여주지 않는다.
                if (!(prevDate >= _dbCreateTime) && (!(CreateDate > _dbCreateTime)))
                {
                    //유저가 해당 메세지를 본 시간이 만료시간보다 이전이면 보여준다.
                    if (!(_time >= _dbExpireTime))
                    {
                        // Posts the server already marks as received are skipped, even when they
                        // pass the date checks.
                        if (!_bRecv)
                        {
                            PostBox.PostDatas.PostData _data = new PostBox.PostDatas.PostData();
                            _data.nIdx = _number_tic;
                            _data.bRecv = _bRecv;
                            _data.strSender = _sender;
                            _data.strReciver = _reciver;
                            _data.strBody = _body;
                            _data.present = _present;
                            _data.RecvTime = _time.ToString("yyyy-MM-dd HH:mm:ss");
                            _data.MaxTime = _max_time.ToString("yyyy-MM-dd HH:mm:ss");

                            // The same one-minute collision bump as in StringToPostList, so game
                            // posts and personal posts share a single time-keyed dictionary.
                            while (AppData.liPosts.ContainsKey(_time))
                            {
                                _time = _time.AddMinutes(1);
                                _max_time = _time.AddDays(7);

                                _data.RecvTime = _time.ToString("yyyy-MM-dd HH:mm:ss");
                                _data.MaxTime = _max_time.ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            AppData.liPosts.Add(_time, _data);
                        }
                    }
                }
            }
        }
    }

    public void StringToArchiveDatas(string _str)
    {
        // Unlike the other parsers, an error reply here falls back to the locally stored archive
        // definitions.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            ArchiveDatas.LoadFromLocal();
            return;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        // An empty array keeps the current dicArchs. Only a non-empty reply clears it and rebuilds
        // it.
        if (json != null && json.Length > 0)
        {
            ArchiveDatas.dicArchs.Clear();

            for (int i = 0; i < json.Length; ++i)
            {
                Dictionary<string, object> js = json[i];

                if (js != null)
                {
                    ArchiveDatas.ArchiveData _data = new ArchiveDatas.ArchiveData();
                    // Defaults used when a row lacks the column: one reward of the default ID and
                    // a ">=:1" condition.
                    string strPresentID = "9001";
                    string strPresentCount = "1";
                    string strCheckProp = ">=:1";

                    if (js.ContainsKey("PresentID"))
                    {
                        strPresentID = Convert.ToString(js["PresentID"]);
                    }

                    if (js.ContainsKey("PresentCount"))
                    {
                        strPresentCount = Convert.ToString(js["PresentCount"]);
                    }

                    if(js.ContainsKey("CheckProp"))
                    {
                        strCheckProp = Convert.ToString(js["CheckProp"]);
                    }

                    // Reward IDs and counts are '/'-separated lists paired by position. For
                    // example, "101/102" with "1/5" gives one of item 101 and five of item 102.
                    // The count list must be at least as long as the ID list, and every entry must
                    // be an integer, or int.Parse or indexing throws.
                    List<string> strProductIDs = new List<string>(strPresentID.Split('/'));
                    List<string> strProductCounts = new List<string>(strPresentCount.Split('/'));
                    List<string> strCheckProps = new List<string>(strCheckProp.Split(':'));
                    // CheckProp has the form "operator:value". The value after the colon is parsed
                    // here and captured by the predicate built below; for example, ">=:3" accepts
                    // values of 3 and up.
                    int nCheck_value = int.Parse(strCheckProps[1]);

                    int nPrevID = -1;
                    // Without an ArchiveID column every row gets ID 1. Duplicates are skipped
                    // below, so only the first such row is kept.
                    _data.nID = 1;
                    if (js.ContainsKey("PrevID"))
                    {
                        nPrevID = Convert.ToInt32(js["PrevID"]);
                    }
                    if (js.ContainsKey("ArchiveID"))
                    {
                        _data.nID = Convert.ToInt32(js["ArchiveID"]);
                    }
                    _data.nPrevID = nPrevID;
                    _data.nState = 0;

                    // One reward entry per ID in the list, in the order the IDs were written.
                    for (int index = 0; index < strProductIDs.Count; index++)
                    {
                        _data.liProductIDs.Add(int.Parse(strProductIDs[index]));
                        _data.liProductCounts.Add(int.Parse(strProductCounts[index]));
                    }

                    // Default label, used when ArchiveLabel is absent.
                    _data.strArchiveLabel = "disc_stage_boss_kill_10";

                    if(js.ContainsKey("ArchiveLabel"))
                    {
                        _data.strArchiveLabel =  Convert.ToString(js["ArchiveLabel"]);
                    }

                    // The operator text selects one of five comparisons. Any other operator leaves
                    // _data.prop at whatever ArchiveData starts with.
                    if (strCheckProps[0].Equals("="))
                    {
                        _data.prop = (value) =>
                        {
                            return
                            value == nCheck_value;
                        };
                    }
                    else if (strCheckProps[0].Equals(">"))
                    {
                        _data.prop = (value) =>
                        {
                            return
                             value > nCheck_value;
                        };
                    }
                    else if (strCheckProps[0].Equals("<"))
                    {
                        _data.prop = (value) =>
                        {
                            return
                             value < nCheck_value;
                        };
                    }
                    else if (strCheckProps[0].Equals(">="))
                    {
                        _data.prop = (value) =>
                        {
                            return
                            value >= nCheck_value;
                        };
                    }
                    else if (strCheckProps[0].Equals("<="))
                    {
                        _data.prop = (value) =>
                        {
                            return
                             value <= nCheck_value;
                        };
                    }

                    // The first row for an ID wins; later rows with the same ID are dropped.
                    if (!ArchiveDatas.dicArchs.ContainsKey(_data.nID))
                    {
                        ArchiveDatas.dicArchs.Add(_data.nID, _data);
                    }
                }
            }
        }
    }

    public void StringToUserArchiveStates(string _str)
    {
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Uses the first row. An empty array throws before the null and key checks are reached.
        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        if(json == null || !json.ContainsKey("State"))
        {
            return;
        }

        string _state = Convert.ToString(json["State"]);

        // Each character is one archive's state, with position i mapping to ID i + 1, matching the
        // save encoding. For example, "102" sets archive 1 to 1, archive 2 to 0 and archive 3 to
        // 2.
        if (!string.IsNullOrEmpty(_state) && _state.Length > 0)
        {
            for (int i = 0; i < _state.Length; i++)
            {
                // int.Parse on a single character throws FormatException for a non-digit.
                int nValue = int.Parse(_state.Substring(i, 1));

                // IDs missing from dicArchs are skipped, so definitions must be loaded before
                // states.
                if (ArchiveDatas.dicArchs.ContainsKey(i + 1))
                {
                    ArchiveDatas.dicArchs[i + 1].nState = nValue;
                }
            }

            // The raw string is kept as the local copy only when it was non-empty.
            AppData.strArchiveState_Local = _state;
        }
    }

    public void StringToUserArchiveParams(string _str)
    {
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        if (json == null || !json.ContainsKey("Params"))
        {
            return;
        }

        string _params = Convert.ToString(json["Params"]);

        if (!string.IsNullOrEmpty(_params) && _params.Length > 0)
        {
            // Splits "name:value" pairs on commas and then colons, the format the archive-param
            // save calls produce. A pair without a colon throws IndexOutOfRangeException.
            List<string> strParams = new List<string>(_params.Split(','));

            for (int i = 0; i < strParams.Count; i++)
            {
                string[] _temp = strParams[i].Split(':');

                string _name = _temp[0];
                int _value = int.Parse(_temp[1]);

                int _findValue = 0;

                // Unknown names are added rather than ignored, so the dictionary can gain entries
                // that strArchiveParams does not list.
                if(!ArchiveDatas.dicArchiveParams.TryGetValue(_name, out _findValue))
                {
                    ArchiveDatas.dicArchiveParams.Add(_name, _value);

                }else
                {
                    ArchiveDatas.dicArchiveParams[_name] = _value;
                }
            }

            // Kept only when the server returned a non-empty params string.
            AppData.strArchiveParams_Local = _params;
        }
    }

    public void StringToUserPVPRank(string _str)
    {
        // Cleared first, so a missing own row or an error reply gives the Getter null.
        Server_Result = null;
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] init_list = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);
        List<Dictionary<string, object>> json = new List<Dictionary<string, object>>(init_list);

        // Finds the row whose UserID string equals the current user ID. Every row must have a
        // UserID key, or Find throws.
        Dictionary<string, object> myjson = json.Find((Dictionary<string, object> js) =>
        {
            return Convert.ToString(js["UserID"]).Equals(AppData.strUserID);
        });

        if (myjson != null)
        {
            // real_rank is the server's rank value for this user, and nMAXUser becomes the number
            // of rows returned.
            AppData.nPVP_RANK =  Convert.ToInt32(myjson["real_rank"]);
            AppData.nMAXUser = json.Count;
            // Gives the position as a percentage. For example, rank 5 among 200 rows gives 5 / 200
            // * 100 = 2.5.
            Server_Result = ((float)((int)AppData.nPVP_RANK / (float)(int)AppData.nMAXUser) * 100f);
        }
    }

    public void StringToUserWBRank(string _str)
    {
        Server_Result = null;
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] init_list = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);
        List<Dictionary<string, object>> json = new List<Dictionary<string, object>>(init_list);

        Dictionary<string, object> myjson = json.Find((Dictionary<string, object> js) =>
        {
            return Convert.ToString(js["UserID"]).Equals(AppData.strUserID);
        });

        if (myjson != null)
        {
            AppData.nWorldBoss_RANK = Convert.ToInt32(myjson["real_rank"]);
            AppData.nMAXUser = json.Count;
            // Same percentage as for the PVP rank, using the world boss rank. For example, rank 30
            // among 60 rows gives 50.
            Server_Result = ((float)((int)AppData.nWorldBoss_RANK / (float)(int)AppData.nMAXUser) * 100f);
        }
    }

    public void StringToWBRanks(string _str)
    {
        Server_Result = null;
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] init_list = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);
        List<Dictionary<string, object>> json = new List<Dictionary<string, object>>(init_list);

        // nMAXUser becomes the row count. The next line keeps a tenth of it, truncated and clamped
        // to at least one: 35 rows give 3, and 5 rows give 0, raised to 1.
        AppData.nMAXUser = json.Count;
        //상위 10퍼센트 채우자.
        int nMax = Mathf.Clamp((int)((int)AppData.nMAXUser * 0.1f), 1, (int)AppData.nMAXUser);

        List<Dictionary<string, object>> myjson = new List<Dictionary<string, object>>();

        // The first nMax rows are kept in reply order, so the reply must already be sorted best
        // first for these to be the top group.
        for (int i = 0; i < nMax && i < json.Count; i++)
        {
            myjson.Add(json[i]);
        }

        Server_Result = myjson;
    }

    public void StringToUserInfomationBySocial(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Same field mapping as StringToUserInfomation, plus the InServer flag.
        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        AppData.strUserID = Convert.ToString(json["UserID"]);
        // Read here and later copied into bIsRegistInServer, so both flags agree after a social
        // login.
        AppData.bIsServer = Convert.ToInt32(json["InServer"]) == 1 ? true : false;
        AppData.bTutorial = Convert.ToInt32(json["Tutorial"]) == 1 ? true : false;
        AppData.bAddSkillSlot2 = Convert.ToInt32(json["AddSkillSlot2"]) == 1 ? true : false;
        AppData.bOpenSkillADSlot = Convert.ToInt32(json["OpenSkillADSlot"]) == 1 ? true : false;
        AppData.ePVPRanking = (AppData.PVP_RANK)Convert.ToInt32(json["PVPRank"]);
        AppData.nRankPoint = Convert.ToInt32(json["RankPoint"]);
        AppData.nCoin = Convert.ToInt32(json["Coin"]);
        AppData.nRuby = Convert.ToInt32(json["Ruby"]);
        AppData.nRoon = Convert.ToInt32(json["Loon"]);
        AppData.nRevolutionStone = Convert.ToInt32(json["RevolutionStone"]);
        AppData.nPVPWins = Convert.ToInt32(json["Wins"]);
        AppData.nPVPDraws = Convert.ToInt32(json["Draws"]);
        AppData.nPVPLoses = Convert.ToInt32(json["Loses"]);
        AppData.nStatusPoint = Convert.ToInt32(json["StatusPoint"]);
        AppData.nStatusAttackPointStep = Convert.ToInt32(json["StatusAttackPointStep"]);
        AppData.nStatusCriticalStep = Convert.ToInt32(json["StatusCriticalStep"]);
        AppData.nStatusHPStep = Convert.ToInt32(json["StatusHPStep"]);
        AppData.nUpgradeRunSpeedStep = Convert.ToInt32(json["UpgradeRunSpeedStep"]);
        AppData.nUpgradeMpRetentionStep = Convert.ToInt32(json["UpgradeMPRetentionStep"]);
        AppData.nUpgradeBlinkCoolStep = Convert.ToInt32(json["UpgradeBlinkCoolStep"]);
        AppData.nUpgradeGoldStep = Convert.ToInt32(json["UpgradeGoldRatioStep"]);
        AppData.nUpgradeRangeStep = Convert.ToInt32(json["UpgradeRangeStep"]);
        AppData.nUpgradeHPPotionStep = Convert.ToInt32(json["UpgradeHPPotionStep"]);
        AppData.nUpgradeReloadStep = Convert.ToInt32(json["UpgradeReloadStep"]);
        AppData.strNickName = Convert.ToString(json["Nickname"]);
        AppData.strSkillSlot1 = Convert.ToString(json["SkillSlot1"]);
        AppData.strSkillSlot2 = Convert.ToString(json["SkillSlot2"]);
        AppData.strSkillSlot3 = Convert.ToString(json["SkillSlot3"]);
        AppData.strSkillSlot4 = Convert.ToString(json["SkillSlot4"]);
        AppData.strSkillSlot5 = Convert.ToString(json["SkillSlot5"]);
        AppData.strSkillSlot6 = Convert.ToString(json["SkillSlot6"]);
        AppData.nWeapon = Convert.ToInt32(json["WeaponSlot"]);
        AppData.nCloth = Convert.ToInt32(json["ClothSlot"]);
        AppData.nPet = Convert.ToInt32(json["PetSlot"]);
        AppData.nWeapon_Idx = Convert.ToInt32(json["Weapon_Idx"]);
        AppData.nCloth_Idx = Convert.ToInt32(json["Cloth_Idx"]);
        AppData.nPet_Idx = Convert.ToInt32(json["Pet_Idx"]);
        AppData.fDamageToWorldBoss = ((float)Convert.ToDouble(json["DamageToWorldBoss"]));
        AppData.fDamageToLoonGolem = ((float)Convert.ToDouble(json["DamageToLoonGolem"]));
        AppData.strSocialID = Convert.ToString(json["SocialID"]);
        AppData.nWeaponCard = Convert.ToInt32(json["WeaponCard"]);
        AppData.nClothCard = Convert.ToInt32(json["ClothCard"]);
        AppData.nPetCard = Convert.ToInt32(json["PetCard"]);
        AppData.nClothNormalCard = Convert.ToInt32(json["ClothNormalCard"]);
        AppData.nWeaponNormalCard = Convert.ToInt32(json["WeaponNormalCard"]);
        AppData.nDailyPackOffset = Convert.ToInt32(json["DailyPackOffset"]);
        AppData.nOpenPackageState = Convert.ToInt32(json["OpenPackageState"]);
        AppData.Lobby_Double_Gold_Date = Convert.ToDateTime(json["LobbyDoubleGoldDate"]).AddHours(-9);
        AppData.strDailyPackState = Convert.ToString(json["DailyPackState"]);
        AppData.strDailyPackPrevGetDate = Convert.ToString(json["DailyPackPrevGetDate"]);
        AppData.nCurrOffGoldCount = Convert.ToInt32(json["CurrOffGoldCount"]);
        AppData.nMaxOffGoldCount = Convert.ToInt32(json["MaxOffGoldCount"]);
        AppData.strCreateDate = Convert.ToString(json["CreateDate"]);

        AppData.dicSteps["RunSpeedStep"] = AppData.nUpgradeRunSpeedStep;
        AppData.dicSteps["MPRetentionStep"] = AppData.nUpgradeMpRetentionStep;
        AppData.dicSteps["BlinkCoolStep"] = AppData.nUpgradeBlinkCoolStep;
        AppData.dicSteps["GoldStep"] = AppData.nUpgradeGoldStep;
        AppData.dicSteps["RangeStep"] = AppData.nUpgradeRangeStep;
        AppData.dicSteps["HPPotionStep"] = AppData.nUpgradeHPPotionStep;
        AppData.dicSteps["ReloadStep"] = AppData.nUpgradeReloadStep;


        // Because a later Update sends bIsRegistInServer, the server's InServer value flows back
        // unchanged.
        AppData.bIsRegistInServer = AppData.bIsServer;

        // Same minus-nine-hour rewrite of the two stored date strings as in
        // StringToUserInfomation.
        DateTime packDate = DateTime.Parse(AppData.strDailyPackPrevGetDate.GetDecrypted()).AddHours(-9);
        DateTime createDate = DateTime.Parse(AppData.strCreateDate.GetDecrypted()).AddHours(-9);

        AppData.strDailyPackPrevGetDate = packDate.ToString("yyyy-MM-dd HH:mm:ss");
        AppData.strCreateDate = createDate.ToString("yyyy-MM-dd HH:mm:ss");

        AppData.DataSave();
    }

    public void StringToUserCount(string _str)
    {
        Server_Result = null;
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        // The value is stored as the JSON reader returned it, without conversion, so its runtime
        // type depends on how the number was parsed.
        Server_Result = json["count(*)"];
    }

    public void StringToKST(string _str)
    {
        Server_Result = null;
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Expects a JSON array whose first element is the time value; an empty array throws.
        object json = JsonFx.Json.JsonReader.Deserialize<object[]>(_str)[0];

        Server_Result = Convert.ToString(json);
    }

    public void StringToDailySatate(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        int loopcount = Convert.ToInt32(json["DailyLoopCount"]);
        string _state = Convert.ToString(json["State"]);
        // PrevDate is shifted by minus nine hours and stored back as yyyy-MM-dd HH:mm:ss.
        DateTime _date = DateTime.Parse(Convert.ToString(json["PrevDate"])).AddHours(-9);

        AppData.nDailyLoopCount = loopcount;
        AppData.strPrevCheckedDate = (_date.ToString("yyyy-MM-dd HH:mm:ss"));

        // One character per existing entry of liDayChecks. The list length does not change, so
        // State must be at least that long and contain only digits.
        for (int i = 0; i < AppData.liDayChecks.Count; i++)
        {
            AppData.liDayChecks[i] = int.Parse(string.Format("{0}", _state[i]));
        }
    }

    public void StringToSpecialDailySatate(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        string _state = Convert.ToString(json["State"]);
        // StartDate is stored as returned, without the hour shift applied to PrevDate.
        string _startDate = Convert.ToString(json["StartDate"]);
        DateTime _date = DateTime.Parse(Convert.ToString(json["PrevDate"])).AddHours(-9);

        // Same one-digit-per-entry rule as the daily state, over liSpecialDayChecks.
        for (int i = 0; i < AppData.liSpecialDayChecks.Count; i++)
        {
            AppData.liSpecialDayChecks[i] = int.Parse(string.Format("{0}", _state[i]));
        }

        AppData.strSpecialDailyStartDate = _startDate;
        AppData.strSpecialDailyDate = (_date.ToString("yyyy-MM-dd HH:mm:ss"));
    }

    public void StringToDailyPresent(string _str)
    {
        Server_Result = null;
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        // Both values stay strings; callers convert them to numbers themselves.
        string[] rewardDate = new string[2]
        {
            Convert.ToString(json["PresentID"])  // 아이템 아이디
            ,Convert.ToString(json["PresentCount"])  // 아이템 개수
        };

        Server_Result = rewardDate;
    }

    public void StringToAllDailyPresent(string _str)
    {
        Server_Result = null;
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        List<string[]> list = new List<string[]>();

        // One pair per row, in reply order. A row missing either key throws and leaves
        // Server_Result null.
        for (int i = 0; i < json.Length; i++)
        {
            Dictionary<string, object> js = json[i];

            string[] rewardDate = new string[2]
            {
                Convert.ToString(js["PresentID"])  // 아이템 아이디
                ,Convert.ToString(js["PresentCount"])  // 아이템 개수
            };

            list.Add(rewardDate);
        }

        Server_Result = list;
    }

    public void StringToUserSkillState(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        string fs = Convert.ToString(json["FireSkills"]);
        string ws = Convert.ToString(json["WaterSkills"]);
        string ls = Convert.ToString(json["LightingSkills"]);
        string xs = Convert.ToString(json["WindSkills"]);

        List<int> fires = new List<int>();
        List<int> waters = new List<int>();
        List<int> lights = new List<int>();
        List<int> winds = new List<int>();

        // Each element string must have at least five digit characters. Positions 0..4 map to the
        // same skill order the save calls use.
        int loopMax = 5;

        for (int i = 0; i < loopMax; i++)
        {
            fires.Add(int.Parse(string.Format("{0}", fs[i])));
            waters.Add(int.Parse(string.Format("{0}", ws[i])));
            lights.Add(int.Parse(string.Format("{0}", ls[i])));
            winds.Add(int.Parse(string.Format("{0}", xs[i])));
        }

        // The assignments mirror the lists in Insert_In_Server_UserSkillState, so reordering one
        // side breaks the round trip.
        AppData.SetSkillState("FireBolt", fires[0]);
        AppData.SetSkillState("FireBall", fires[1]);
        AppData.SetSkillState("FireArrow", fires[2]);
        AppData.SetSkillState("FireWall", fires[3]);
        AppData.SetSkillState("FireExplosion", fires[4]);

        AppData.SetSkillState("IceBolt", waters[0]);
        AppData.SetSkillState("IceArrow", waters[1]);
        AppData.SetSkillState("WaterShield", waters[2]);
        AppData.SetSkillState("IceStrike", waters[3]);
        AppData.SetSkillState("FrostField", waters[4]);

        AppData.SetSkillState("LightingBolt", lights[0]);
        AppData.SetSkillState("LightingBall", lights[1]);
        AppData.SetSkillState("ChainLighting", lights[2]);
        AppData.SetSkillState("ElectricShower", lights[3]);
        AppData.SetSkillState("ElectricBlast", lights[4]);

        AppData.SetSkillState("AirGun", winds[0]);
        AppData.SetSkillState("WindBlade", winds[1]);
        AppData.SetSkillState("BlowAttack", winds[2]);
        AppData.SetSkillState("WindCutter", winds[3]);
        AppData.SetSkillState("Accelerate", winds[4]);
    }

    public void StringToHiddenStatusState(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        string fs = Convert.ToString(json["States"]);

        // Splits the "name:value" list on commas. Empty pieces, such as those from an empty
        // string, are skipped by the null-or-empty check.
        List<string> strStatusState = new List<string>(fs.Split(','));

        for (int i = 0; i < strStatusState.Count; i++)
        {
            if (!string.IsNullOrEmpty(strStatusState[i]) && strStatusState[i].Length >= 0)
            {
                string[] _s = strStatusState[i].Split(':');

                string strName = _s[0];
                // Values are parsed with the invariant culture, so the decimal separator must be a
                // period.
                float fValue = float.Parse(_s[1], System.Globalization.CultureInfo.InvariantCulture);

                // Names not already in dicStatus are ignored, so the local table decides which
                // statuses exist.
                if (HiddenStatus.Instance.dicStatus.ContainsKey(strName))
                {
                    HiddenStatus.Instance.dicStatus[strName].fValue = fValue;
                }
            }
        }
    }

    public void StringToHPresentState(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        // Stores the number of returned rows as the maximum count.
        AppData.nMaxHWIGCount = json.Length;

        for (int i = 0; i < json.Length; i++)
        {
            Dictionary<string, object> js = json[i];

            string name = Convert.ToString(js["Name"]);
            int state = Convert.ToInt32(js["State"]);

            // Adds or overwrites each named state. Names absent from the reply keep their previous
            // values.
            if (!AppData.dicHWIGState.ContainsKey(name))
            {
                AppData.dicHWIGState.Add(name, state);
            }
            else
            {
                AppData.dicHWIGState[name] = state;
            }
        }

        // Marks the states as loaded. It is set only when the reply passed the error check.
        AppData.bUsingHPState = true;
    }

    public void StringToUserPostBox(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        // liPosts is cleared and rebuilt from the stored post box. Unlike the post list loaders,
        // receive and expiry times here come from the server rows.
        if (json != null)
        {
            //말로만 보고 실제 지우려면 가장 먼저 지워지는 이 함수를 봐야한다.
            AppData.liPosts.Clear();
            for (int i = 0; i < json.Length; ++i)
            {
                Dictionary<string, object> js = json[i];

                // IsRecv is compared as an integer here, while the other post loaders use
                // Convert.ToBoolean.
                bool _isRecv = Convert.ToInt32(js["IsRecv"]) == 1 ? true : false;
                string _sender = Convert.ToString(js["Sender"]);
                string _reciver = Convert.ToString(js["Reciver"]);
                string _body = Convert.ToString(js["Body"]);
                string _present = Convert.ToString(js["Present"]);
                string _dbRecvTime = Convert.ToString(js["RecvDate"]);
                string _dbMaxTime = Convert.ToString(js["MaxDate"]);

                // Both dates must parse with DateTime.Parse, or the load throws part-way after
                // liPosts has already been cleared.
                DateTime _time = DateTime.Parse(_dbRecvTime);
                DateTime _max_time = DateTime.Parse(_dbMaxTime);

                if (!_isRecv)
                {
                    PostBox.PostDatas.PostData _data = new PostBox.PostDatas.PostData();
                    // No post ID is stored in this path; the index is always 0.
                    _data.nIdx = 0;
                    _data.bRecv = _isRecv;
                    _data.strSender = _sender;
                    _data.strReciver = _reciver;
                    _data.strBody = _body;
                    _data.present = _present;
                    _data.RecvTime = _time.ToString("yyyy-MM-dd HH:mm:ss");
                    _data.MaxTime = _max_time.ToString("yyyy-MM-dd HH:mm:ss");

                    // On a time clash the post moves one minute later, and its expiry is reset to
                    // seven days after the new time, replacing the server's expiry date.
                    while (AppData.liPosts.ContainsKey(_time))
                    {
                        _time = _time.AddMinutes(1);
                        _max_time = _time.AddDays(7);

                        _data.RecvTime = _time.ToString("yyyy-MM-dd HH:mm:ss");
                        _data.MaxTime = _max_time.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    AppData.liPosts.Add(_time, _data);
                }
            }
        }
    }

    public void StringToUserPetDatas(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        Dictionary<string, object>[] json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str);

        if (json != null)
        {
            for (int i = 0; i < json.Length; ++i)
            {
                Dictionary<string, object> js = json[i];

                string _userID = Convert.ToString(js["UserID"]);
                string _name = Convert.ToString(js["PetName"]);
                int _type = Convert.ToInt32(js["PetType"]);

                int _level = Convert.ToInt32(js["PetLevel"]);
                int _step = Convert.ToInt32(js["PetStep"]);
                int _addAttackStep = Convert.ToInt32(js["PetAddAttackStep"]);
                int _addNormalRatioStep = Convert.ToInt32(js["PetAddNormalRatioStep"]);
                int _addCooldownStep = Convert.ToInt32(js["PetAddCooldownStep"]);
                float _normalRatio = ((float)Convert.ToDouble(js["PetNormalRatio"]));
                float _skillRatio = ((float)Convert.ToDouble(js["PetSkillRatio"]));
                float _skillRatioStep = ((float)Convert.ToDouble(js["PetSkillRatioStep"]));
                float _cooltime = ((float)Convert.ToDouble(js["PetCooltime"]));
                float _cooltimeStep = ((float)Convert.ToDouble(js["PetCooltimeStep"]));
                string _next = Convert.ToString(js["PetNext"]);
                string _skillName = Convert.ToString(js["PetSkillName"]);
                string _skillDst = Convert.ToString(js["PetSkillDst"]);

                PetDB.PetDatas.PetData _data = new PetDB.PetDatas.PetData()
                {
                    nType = _type,
                    nLevel = _level,
                    nStep = _step,
                    nAddAttackStep = _addAttackStep,
                    nAddNormalRatioStep = _addNormalRatioStep,
                    nAddCooldownStep = _addCooldownStep,
                    fNormalRatio = _normalRatio,
                    fSkillRatio = _skillRatio,
                    fSkillRatioStep = _skillRatioStep,
                    fCooltime = _cooltime,
                    fCooltimeStep = _cooltimeStep,
                    strNext = _next,
                    strSkill = _skillName,
                    strSkillDst = _skillDst
                };

                // Each row is written into AppData under its pet name through SetPetInfo,
                // replacing whatever was read just before.
                var prevData = AppData.GetPetInfo(_name);

                AppData.SetPetInfo(_name, _data);
            }
        }
    }

    public void StringToUserADDate(string _str)
    {
        //에레와 글자가 찍혔는지 간단체크.
        if (_str.Equals("{}") || _str.IndexOf("error") > -1)
        {
            return;
        }

        // Uses the first row. An empty array throws before the key check is reached.
        Dictionary<string, object> json = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>[]>(_str)[0];

        if (json == null || !json.ContainsKey("Params"))
        {
            return;
        }

        string _params = Convert.ToString(json["Params"]);

        if (!string.IsNullOrEmpty(_params) && _params.Length > 0)
        {
            List<string> _strParams = new List<string>(_params.Split(','));

            for (int i = 0; i < _strParams.Count; i++)
            {
                // Each piece has the form "name/date". A piece without a slash throws
                // IndexOutOfRangeException, and an unparseable date throws FormatException.
                string[] _temp = _strParams[i].Split('/');

                string _name = _temp[0];
                DateTime _value = DateTime.Parse(_temp[1]);

                // Entries are applied one by one, so a throw part-way leaves the earlier names
                // already updated.
                CustomADDateUser.Instance.Set(_name, _value);
            }
        }
    }

    /// <summary>
    /// Logs "failed" to the Unity console and does nothing else. It can serve as a failure
    /// callback.
    /// </summary>
    public void OnDefaultFailedAction()
    {
        Debug.Log("failed");
    }

    public void Post(string _url, Dictionary<string, object> _args, Action<string> _onSuccess = null, Action _onFailed = null)
    {
        // Stays null only when _args is null. Every request method in this class passes a
        // dictionary.
        WWW _www = null;

        if (_args != null)
        {
            // JsonFx serializes the dictionary, including nested lists of row objects, into one
            // JSON string.
            string _temp = JsonFx.Json.JsonWriter.Serialize(_args);

            // An empty serialization returns without starting a request and without calling either
            // callback.
            if (string.IsNullOrEmpty(_temp))
            {
                return;
            }

            // Headers sent with every request: an api key entry and a JSON content type in UTF-8,
            // matching how the body is encoded below.
            var _ed = new Dictionary<string, string>();
            _ed.Add("apikey", "YOUR_API_KEY");
            _ed.Add("Content-Type", "application/json; charset=utf-8");

            // The body is the UTF-8 bytes of the JSON, and passing a byte array to WWW makes the
            // request a POST.
            byte[] p_byte = System.Text.Encoding.UTF8.GetBytes(_temp);

            _www = new WWW(_url, p_byte, _ed);
        }

        // WaitForRequest runs as a coroutine on this component, so the callbacks run on a later
        // frame, on the main thread, never inside this call.
        StartCoroutine(
            WaitForRequest(_www, (_str) => {
                // A null string means the transport failed or returned an error. A completed
                // request whose body reports an error still goes to _onSuccess, where the parsers'
                // error check applies.
                if (_str == null)
                {
                    if (_onFailed != null)
                    {
                        _onFailed();
                    }
                }
                else
                {
                    if (_onSuccess != null)
                    {
                        // Reads the text again from the WWW object; it holds the same reply that
                        // WaitForRequest passed in.
                        _onSuccess(_www.text);
                    }
                }

                // Reset after every request, so turning the caution popup off takes effect only
                // for a Post started right after. WaitForRequest reads the flag when it starts.
                bUsingCautionPopup = true;  //항상 true상태.
                return;
            })
        );
    }

    IEnumerator ProcCheckTimeOut(bool _useCaution, WWW _req)
    {
        // Watches a request for up to ten seconds of frame time. It only controls the popup and
        // never cancels the request.
        float timer = 0.0f;
        float maxtimer = 10.0f;

        while (timer < maxtimer)
        {
            // Yielding first means the checks run once per frame, after the timer has advanced by
            // that frame's delta time.
            yield return null;

            timer += Time.deltaTime;

            // Stops early once the request finishes or reports an error.
            if ( _req.isDone || _req.error != null)
            {
                break;
            }

            // Once the request has been pending for two seconds the popup is activated, and
            // SetActive(true) repeats each frame until the loop ends.
            if (timer >= 2.0f && _useCaution
                && CautionPopup != null)
            {
                CautionPopup.SetActive(true);
            }
        }

        // Hides the popup when the request ends or after ten seconds, whichever comes first, even
        // if it was never shown. With several requests in flight, the first one to finish hides it
        // for all of them.
        if (_useCaution && CautionPopup != null)
        {
            CautionPopup.SetActive(false);
        }

        yield break;
    }

    //------------------------------------//
    // POST : 코루틴으로 만드는 WaitForRequest
    //------------------------------------//
    IEnumerator WaitForRequest(WWW _www, Action<string> _delproc)
    {
        // The flag is read once, when the coroutine starts, so later changes do not affect this
        // request.
        bool useCaution = bUsingCautionPopup;

        // The watcher runs as its own coroutine alongside this one, so the popup timing does not
        // delay the callback.
        if (useCaution)
            StartCoroutine(ProcCheckTimeOut(useCaution, _www));

        // Yielding the WWW suspends this coroutine until the download completes or fails.
        yield return _www;

        // A finished request without an error passes its text on.
        if (_www.isDone && _www.error == null)
        {
            if (_delproc != null)
                _delproc(_www.text);
        }
        else if(_www.isDone == false || _www.error != null)
        {
            // Anything else passes null, which Post treats as failure.
            if (_delproc != null)
                _delproc(null);
        }
    }

    //------------------------------------//
    // 웹에서 로컬 디티비로 보낸다.
    //------------------------------------//
    private IEnumerator InsertItemInLocalDB(Dictionary<string, object>[] json)
    {
        // All rows are processed in the coroutine's first step, before any yield. StartCoroutine
        // runs a coroutine up to its first yield immediately, so the whole table is filled before
        // StringToItemDBs returns.
        for (int i = 0; i < json.Length; i++)
        {
            Dictionary<string, object> js = json[i];

            // Besides the fields read by the single-item load, Critical is read here too. Any
            // missing column throws KeyNotFoundException and stops the loop part-way.
            ItemData _data = new ItemData()
            {
                eType = (ItemData.ItemType)Convert.ToInt32(js["ProductType"]),
                nProductID = Convert.ToInt32(js["ProductID"]),
                nPrice = Convert.ToInt32(js["ProductPrice"]),
                nLevel = Convert.ToInt32(js["ProductLevel"]),
                fAttack = ((float)Convert.ToDouble(js["AttackPoint"])),
                fMaxHP = ((float)Convert.ToDouble(js["MaxHPPoint"])),
                fCritical = ((float)Convert.ToDouble(js["Critical"])),
                strName = Convert.ToString(js["ProductName"])
            };

            // Adds or replaces by product ID, so reloading does not create duplicates.
            if (!ItemData.dicItemDB.ContainsKey(_data.nProductID))
            {
                ItemData.dicItemDB.Add(_data.nProductID, _data);
            }
            else
            {
                ItemData.dicItemDB[_data.nProductID] = _data;
            }
        }

        // This is the only yield, after all the work, so the coroutine ends on the next frame.
        yield return null;
    }
}
