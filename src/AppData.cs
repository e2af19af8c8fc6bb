/*
 * Holds the player's whole state in static fields and moves it to and from ObscuredPrefs. InitData
 * runs SetDefaults and then InitTables. Load reads every key back with the same defaults that
 * SetDefaults uses, and OnlySave, which both Save and DataSave call, writes those same keys, so a
 * key added on one side must be added on the other. Load fills the stage and day-check lists in
 * place and never resizes them, so SetDefaults must have sized them first. The rest are accessors
 * over these fields, stat and pet formulas, local mail and daily package handling, and small math
 * helpers.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// 유저의 모든 상태 : 재화, 장비, 스테이지, 스킬, 펫, 출석, 우편, 그리고 ObscuredPrefs 저장/로드.
/// </summary>
public static class AppData
{
    #region ENUM
    /// <summary>
    /// 스테이지 모드는 하나인데 부르는 이름이 여럿이라 같은 값으로 묶는다.
    /// </summary>
    public enum MAIN_MODE
    {
        /// <summary>
        /// Values run None 0, Main_Tittle 1, Main_Story 2, Main_Tutorial 3, Main_Lobby 4 and
        /// Main_StageMode 5.
        /// </summary>
        None, Main_Tittle, Main_Story, Main_Tutorial, Main_Lobby,
        /// <summary>
        /// All four aliases equal 5. A switch can therefore carry only one of these labels, and
        /// ToString on the value may give any of the five names.
        /// </summary>
        Main_StageMode, Main_Dungeon = Main_StageMode, Main_Normal = Main_StageMode, Main_Standard = Main_StageMode, Main_Battle = Main_StageMode,
        /// <summary>
        /// Numbering resumes after 5: Main_DayDungeon_gold is 6, Main_DayDungeon_loon 7,
        /// Main_WorldBoss 8 and Main_PVP 9.
        /// </summary>
        Main_DayDungeon_gold, Main_DayDungeon_loon, Main_WorldBoss, Main_PVP,
    }
    /// <summary>
    /// Its only value is 5, so casting it to MAIN_MODE gives Main_StageMode.
    /// </summary>
    public enum EStageMode { Normal = (int)MAIN_MODE.Main_StageMode }

    /// <summary>
    /// 로비 상태. 필드에 있는 상태(Main)가 팝업 상태보다 앞이고, 두 경계값 아래에서만 자동 공격과 몬스터 사운드가 돈다.
    /// </summary>
    public enum LOBBY_STATE
    {
        /// <summary>
        /// Lobby_None is 0, and Lobby_Main and Lobby_Ready are both 1.
        /// </summary>
        Lobby_None, Lobby_Main, Lobby_Ready = Lobby_Main,
        /// <summary>
        /// Both names are 2.
        /// </summary>
        ShouldForMoveIn_StageBell, Lby_Dorker_Start = ShouldForMoveIn_StageBell,
        /// <summary>
        /// Lobby_Shop is 3, and the count runs on to Lobby_StageStepSelect at 11.
        /// </summary>
        Lobby_Shop, Lobby_Upgrade, Lobby_Collection, Lobby_Skill, Lobby_Archive,
        Lobby_BattleSelect, Lobby_DayDungeonSelect, Lobby_StageSelect, Lobby_StageStepSelect,
    }
    // 저장값이 없으면 -1 (TitleSceneCtrl), 0 은 로그인 안함
    public enum LOGIN_STATE { LOGIN_NONE, LOGIN_GUEST, LOGIN_ANDROID, LOGIN_IOS }
    /// <summary>
    /// DA is 0 through EX at 3. Load casts the saved int straight to this type, so any other stored
    /// number gives an unnamed value.
    /// </summary>
    public enum PVP_RANK { DA, SA, SSA, EX }
    // 플레이어 info.nState 의 사망
    public enum STATE { DEAD = -1 }
    #endregion

    #region 흐름
    /// <summary>
    /// The current mode and the one before it. Neither is saved.
    /// </summary>
    public static MAIN_MODE eMainMode = MAIN_MODE.None;
    public static MAIN_MODE ePrevMainMode = MAIN_MODE.None;
    public static LOBBY_STATE eLobbyState = LOBBY_STATE.Lobby_None;
    /// <summary>
    /// Matches the -1 default that Load uses when "LoginState" is missing.
    /// </summary>
    public static LOGIN_STATE eLoginState = (LOGIN_STATE)(-1);
    public static string strNextScene = "";
    /// <summary>
    /// These flags are neither saved nor reset by SetDefaults.
    /// </summary>
    public static bool bNetMode, bIsServer, bIsRegistInServer, bFreeShop, bPause;
    public static bool bTutorial = true;
    public static bool bTutorialSkip, bCheckAccepts;
    /// <summary>
    /// Obscured fields take and give plain bool, int, float or string values through implicit
    /// conversion, as the assignments throughout this file rely on.
    /// </summary>
    public static ObscuredBool bClearProc = false;
    public static ObscuredBool bAutoMode = false;
    public static bool bMinimap = true, bMoveVPad, bPush = true, bTipAutoTarget = true;
    public static ObscuredBool bSFX = true;
    public static ObscuredBool bBGM = true;
    // 보스 연출
    public static ObscuredBool bBossAction = false;
    public static ObscuredBool bBossStopAction = false;
    public static bool bBossActionBeforeBattle, bBossActionAfterBattle, bCancelBoomAction;
    #endregion

    #region 유저
    public static ObscuredString strUserID = "";
    public static ObscuredString strSocialID = "";
    public static ObscuredString strNickName = "";
    /// <summary>
    /// An unset date is DateTime.MinValue written in DATE_FORMAT, which is "0001-01-01 00:00:00".
    /// </summary>
    public static ObscuredString strCreateDate = DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss");
    public static ObscuredInt IsRecovUserState = 0;
    public static PVP_RANK ePVPRanking = PVP_RANK.DA;
    /// <summary>
    /// Of these, only nRankPoint and the three PVP counters are saved.
    /// </summary>
    public static ObscuredInt nRankPoint, nPVPWins, nPVPDraws, nPVPLoses, nPVP_RANK, nWorldBoss_RANK, nMAXUser;
    #endregion

    #region 재화
    /// <summary>
    /// Saved keys follow these names, except that nRoon is stored under "Loon".
    /// </summary>
    public static ObscuredInt nCoin, nRuby, nRoon, nRevolutionStone, nStatusPoint;
    public static ObscuredInt nWeaponCard, nClothCard, nPetCard, nWeaponNormalCard, nClothNormalCard;
    /// <summary>
    /// A plain int that is neither saved nor reset.
    /// </summary>
    public static int nRateAwardRuby = 50;
    #endregion

    #region 능력치, 업그레이드, 장비
    /// <summary>
    /// Base values that GetPlayerStatus starts from, before stat steps and equipment are added.
    /// </summary>
    public static ObscuredFloat fDefaultPlayerAtt = 1f;
    public static ObscuredFloat fDefaultPlayerCritical = 2f;
    public static ObscuredFloat fDefaultPlayerHP = 25f;
    /// <summary>
    /// In GetPlayerStatus each status step adds a fixed amount: 0.1 attack, 0.5 critical or 1 HP.
    /// </summary>
    public static ObscuredInt nStatusAttackPointStep, nStatusCriticalStep, nStatusHPStep;
    public static ObscuredInt nUpgradeRunSpeedStep, nUpgradeMpRetentionStep, nUpgradeBlinkCoolStep, nUpgradeGoldStep, nUpgradeRangeStep, nUpgradeHPPotionStep, nUpgradeReloadStep;
    /// <summary>
    /// A name-keyed copy of the seven upgrade steps. Only StepsToDic builds it, and only
    /// SetDefaults and Load call that, so changing an nUpgrade field directly leaves this copy
    /// stale until one of them runs.
    /// </summary>
    public static Dictionary<string, ObscuredInt> dicSteps = new Dictionary<string, ObscuredInt>();

    /// <summary>
    /// nWeapon, nCloth and nPet are item or pet ids, with -1 meaning no pet. The _Idx fields index
    /// ItemStates.liInven, with -1 meaning no cell (see GetEquipCell).
    /// </summary>
    public static ObscuredInt nWeapon, nCloth, nPet, nWeapon_Idx, nCloth_Idx, nPet_Idx;
    public static ObscuredString strSkillSlot1 = "", strSkillSlot2 = "", strSkillSlot3 = "", strSkillSlot4 = "", strSkillSlot5 = "", strSkillSlot6 = "";
    public static ObscuredInt nCurrentSkillPreset = 0;
    public static bool bAddSkillSlot2, bOpenSkillADSlot;

    /// <summary>
    /// Only the current capacity is saved. It starts at 40, and the other three limits are fixed
    /// values in code.
    /// </summary>
    public static ObscuredInt nInventoryCapacity = 40;
    public static int nOnceAddSizeInventoryCapacity = 8;
    public static int nMaxInventoryCapacity = 200;
    public static int nMaxItemUpgradeCount = 20;
    public static ObscuredInt nMaxBasicAttackCount = 10;
    /// <summary>
    /// Neither saved nor reset.
    /// </summary>
    public static int nCurrentBasicAttackCount;
    #endregion

    #region 스테이지
    /// <summary>
    /// Sizes each per-stage list in SetDefaults at 100 entries, and the chapter list at 100 / 10 =
    /// 10.
    /// </summary>
    public static ObscuredInt nMaxStageNum = 100;
    public static ObscuredInt nCurrentStageNum = 1;
    // 스테이지별 상태 (SFM.STATE), 인덱스 = 스테이지 - 1
    public static List<int> liClearState = new List<int>();
    /// <summary>
    /// Stars per stage, indexed by stage - 1 and saved one digit each.
    /// </summary>
    static List<int> liStars = new List<int>();
    /// <summary>
    /// Best clear time in seconds per stage; float.MaxValue means no record.
    /// </summary>
    static List<float> liClearRecs = new List<float>();
    // 챕터(10 스테이지)별 받은 별 보상 수
    static List<int> liStarPresents = new List<int>();
    /// <summary>
    /// Per-run counters that are never saved.
    /// </summary>
    public static int nGoldInStage, nLoonInStage, nComboInStage;
    public static ObscuredFloat fDamageToWorldBoss = 0f;
    public static ObscuredFloat fDamageToLoonGolem = 0f;
    public static string strWorldBossName = "";
    // 요일던전 0 골드, 1 룬 : 입장 횟수, 광고 추가 횟수
    public static int[] nRemainDD = { 1, 1 };
    /// <summary>
    /// Defaults to 2 and 2. Both this array and nRemainDD are saved element by element, with index
    /// 0 for gold and 1 for loon.
    /// </summary>
    public static int[] nRemainDD_AR = { 2, 2 };
    #endregion

    #region 날짜, 출석, 패키지
    /// <summary>
    /// DateTime.MinValue means unset. OnlySave saves all of these except LastPlay_Time, currHitTime
    /// and prevHitTime. LastPlay_Time has its own key through SaveLastedTime, and the hit times are
    /// never saved.
    /// </summary>
    public static DateTime DailyView_Once, DontView_Day, DontBugReportView_Day, LastPlay_Time, Lobby_Double_Gold_Date,
        Playing_FirstTime, Playing_Time, View_Ad_DD_ToDay, currHitTime, prevHitTime;
    /// <summary>
    /// SetDefaults makes 28 entries here and 7 in the special list. Load only overwrites entries
    /// that already exist.
    /// </summary>
    public static List<ObscuredInt> liDayChecks = new List<ObscuredInt>();
    public static List<ObscuredInt> liSpecialDayChecks = new List<ObscuredInt>();
    public static ObscuredInt nCheck_Days, nDailyLoopCount;
    public static int nCheck_Weeks, nCheck_Months;
    public static ObscuredString strPrevCheckedDate, strSpecialDailyDate, strSpecialDailyStartDate;

    // -1 : 데일리 패키지 안 삼
    public static ObscuredInt nDailyPackOffset = -1;
    /// <summary>
    /// This count matches the ten characters of strDailyPackState, which nDailyPackOffset indexes.
    /// </summary>
    public static ObscuredInt nDailyPackDayCount = 10;
    /// <summary>
    /// One character per package day, set to '1' once that day's mail is sent.
    /// </summary>
    public static ObscuredString strDailyPackState = "0000000000";
    public static ObscuredString strDailyPackPrevGetDate;
    // -1 : 오픈 패키지 안 삼, 0~2 : 산 단계
    public static ObscuredInt nOpenPackageState = -1;
    /// <summary>
    /// The current count and cap for offline gold; both are saved.
    /// </summary>
    public static ObscuredInt nCurrOffGoldCount = 0;
    public static ObscuredInt nMaxOffGoldCount = 20000;
    #endregion

    #region 우편, 히든 선물, 업적 문자열
    /// <summary>
    /// Mails sorted by receive time. SortedList keys must be unique, so SendPost_LocalToLocal moves
    /// a colliding key one minute later.
    /// </summary>
    public static SortedList<DateTime, PostBox.PostDatas.PostData> liPosts = new SortedList<DateTime, PostBox.PostDatas.PostData>();
    public static ObscuredString strPrevGamePostCheckDate;
    /// <summary>
    /// CheckHWIGState reads a missing name as 1. This table is not saved or loaded in this class.
    /// </summary>
    public static Dictionary<string, int> dicHWIGState = new Dictionary<string, int>();
    public static int nMaxHWIGCount;
    public static bool bUsingHPState;
    /// <summary>
    /// Copies of the two saved achievement strings, refreshed by Load and by SaveArch.
    /// </summary>
    public static string strArchiveState_Local = "";
    public static string strArchiveParams_Local = "";
    #endregion

    #region 아이템, 스킬, 펫
    // 아이템 이름 -> 0 없음, 1 가짐
    public static Dictionary<string, int> dicItemState = new Dictionary<string, int>();
    /// <summary>
    /// Skill name to level. SetDefaults does not clear it; ResetData zeroes the levels but keeps
    /// the names.
    /// </summary>
    public static Dictionary<ObscuredString, ObscuredInt> dicSkillState = new Dictionary<ObscuredString, ObscuredInt>();
    /// <summary>
    /// Pet name to pet data. It is not saved here, and only ResetData clears it.
    /// </summary>
    public static SortedList<string, PetDB.PetDatas.PetData> liPets = new SortedList<string, PetDB.PetDatas.PetData>();
    /// <summary>
    /// OnlySave and Load save and load its contents in binary.
    /// </summary>
    public static UserInventory UserInventoryCtrl = new UserInventory();
    #endregion

    #region 초기화, 저장, 로드
    /// <summary>
    /// Every saved date and date string uses this layout.
    /// </summary>
    const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
    /// <summary>
    /// The order must match the array in StepsToDic, which pairs names and values by index.
    /// </summary>
    static readonly string[] strStepNames = { "RunSpeedStep", "MPRetentionStep", "BlinkCoolStep", "GoldStep", "RangeStep", "HPPotionStep", "ReloadStep" };

    /// <summary>
    /// 로고에서 한 번 : 기본값과, 아무도 시작하지 않는 표(스킬 체인, 히든 업적)
    /// </summary>
    public static void InitData()
    {
        // Defaults come first, so InitTables and any later Load start from sized lists and zeroed
        // counters.
        SetDefaults();
        InitTables();
    }

    /// <summary>
    /// Sets every saved field to the value Load uses for a missing key, and rebuilds the stage and
    /// day-check lists at their fixed sizes.
    /// </summary>
    static void SetDefaults()
    {
        bTutorial = true; bTutorialSkip = false; bAutoMode = false;
        bSFX = true; bBGM = true; bPush = true; bMoveVPad = false;
        eLoginState = (LOGIN_STATE)(-1);
        strUserID = ""; strSocialID = ""; strNickName = ""; strCreateDate = DateTime.MinValue.ToString(DATE_FORMAT);
        nCoin = 0; nRuby = 0; nRoon = 0; nRevolutionStone = 0; nStatusPoint = 0;
        nWeaponCard = 0; nClothCard = 0; nPetCard = 0; nWeaponNormalCard = 0; nClothNormalCard = 0;
        nRankPoint = 0; nPVPWins = 0; nPVPDraws = 0; nPVPLoses = 0; ePVPRanking = PVP_RANK.DA;
        nStatusAttackPointStep = 0; nStatusCriticalStep = 0; nStatusHPStep = 0;
        nUpgradeRunSpeedStep = 0; nUpgradeMpRetentionStep = 0; nUpgradeBlinkCoolStep = 0; nUpgradeGoldStep = 0;
        nUpgradeRangeStep = 0; nUpgradeHPPotionStep = 0; nUpgradeReloadStep = 0;
        // Rebuilt after the steps above are zeroed, so dicSteps matches them.
        StepsToDic();
        // The default outfit ids come from ItemData. -1 means no pet and no inventory cell.
        nWeapon = ItemData.nWeaponID; nCloth = ItemData.nClothID; nPet = -1;
        nWeapon_Idx = -1; nCloth_Idx = -1; nPet_Idx = -1;
        strSkillSlot1 = ""; strSkillSlot2 = ""; strSkillSlot3 = ""; strSkillSlot4 = ""; strSkillSlot5 = ""; strSkillSlot6 = "";
        nCurrentSkillPreset = 0; bAddSkillSlot2 = false; bOpenSkillADSlot = false;
        nInventoryCapacity = 40;
        nCurrentStageNum = 1;
        // Stage 1 starts as SFM.STATE.ACTIVE, and every other stage as 0.
        liClearState = NewList(nMaxStageNum, 0); liClearState[0] = (int)SFM.STATE.ACTIVE;
        liStars = NewList(nMaxStageNum, 0);
        // One entry per ten stages, which gives 10 chapters for 100 stages.
        liStarPresents = NewList(nMaxStageNum / 10, 0);
        liClearRecs = new List<float>();
        // float.MaxValue marks "no record" for each stage.
        for (int i = 0; i < nMaxStageNum; i++) liClearRecs.Add(float.MaxValue);
        fDamageToWorldBoss = 0f; fDamageToLoonGolem = 0f;
        // New arrays are assigned rather than written element by element, so any reference still
        // held to the old arrays keeps the old values.
        nRemainDD = new int[] { 1, 1 }; nRemainDD_AR = new int[] { 2, 2 };
        DailyView_Once = DontView_Day = DontBugReportView_Day = LastPlay_Time = Lobby_Double_Gold_Date = DateTime.MinValue;
        Playing_FirstTime = Playing_Time = View_Ad_DD_ToDay = DateTime.MinValue;
        liDayChecks = new List<ObscuredInt>();
        // 28 daily check slots here, and 7 special ones below.
        for (int i = 0; i < 28; i++) liDayChecks.Add(0);
        liSpecialDayChecks = new List<ObscuredInt>();
        for (int i = 0; i < 7; i++) liSpecialDayChecks.Add(0);
        nCheck_Days = 0; nCheck_Weeks = 0; nCheck_Months = 0; nDailyLoopCount = 0;
        strPrevCheckedDate = DateTime.MinValue.ToString(DATE_FORMAT);
        strSpecialDailyDate = DateTime.MinValue.ToString(DATE_FORMAT);
        strSpecialDailyStartDate = DateTime.MinValue.ToString(DATE_FORMAT);
        nDailyPackOffset = -1; strDailyPackState = "0000000000"; strDailyPackPrevGetDate = DateTime.MinValue.ToString(DATE_FORMAT);
        nOpenPackageState = -1; nCurrOffGoldCount = 0; nMaxOffGoldCount = 20000;
        strPrevGamePostCheckDate = DateTime.MinValue.ToString(DATE_FORMAT);
        // Only mail and item states are cleared here. ResetData handles skills, pets and
        // achievements.
        liPosts.Clear();
        dicItemState.Clear();
    }

    /// <summary>
    /// 스킬 체인이 비어 있으면 레벨표를 비우고 SkillStates.Init 으로 둘 다 새로 만든다. 레벨을 읽기 전에 한다.
    /// </summary>
    static void InitTables()
    {
        // Runs only while SkillStates' chain table is empty and an instance exists. Load also
        // calls InitTables, so this guard stops a second call from wiping levels that are already
        // set.
        if (SkillStates.dicPrevNext.Count == 0 && SkillStates.Instance != null)
        {
            dicSkillState.Clear();
            SkillStates.Instance.Init();
        }
        // HiddenStatus and ArchiveDatas are set up again on every call, from InitData and from
        // Load alike.
        if (HiddenStatus.Instance != null) HiddenStatus.Instance.Init();
        ArchiveDatas.LoadFromLocal();
    }

    /// <summary>
    /// 저장된 모든 값 읽기. 없는 키는 기본값.
    /// </summary>
    public static void Load()
    {
        // Tables are ready before the skill levels further down are written into dicSkillState.
        InitTables();

        // Each default here equals the value SetDefaults sets, so a missing key and a fresh start
        // agree.
        eLoginState = (LOGIN_STATE)ObscuredPrefs.GetInt("LoginState", -1);
        strNickName = ObscuredPrefs.GetString("NickName", "");
        bTutorialSkip = ObscuredPrefs.GetBool("TutorialSkip", false);
        bAutoMode = ObscuredPrefs.GetBool("bAutoMode", false);
        bCheckAccepts = ObscuredPrefs.GetBool("CheckAccepts", false);
        bTutorial = ObscuredPrefs.GetBool("Tutorial", true);
        bSFX = ObscuredPrefs.GetBool("SFX", true);
        bBGM = ObscuredPrefs.GetBool("BGM", true);
        // 로고의 SoundManager 는 저장값을 읽기 전에 볼륨을 정했으므로 다시 맞춘다
        CustomSoundSource sound = SoundManager.Instance != null ? SoundManager.Instance.GetComponent<CustomSoundSource>() : null;
        if (sound != null) { sound.RefleshSFXVolum(); sound.RefleshBGMVolum(); }
        bPush = ObscuredPrefs.GetBool("Push", true);
        bMoveVPad = ObscuredPrefs.GetBool("MoveVPad", false);
        bAddSkillSlot2 = ObscuredPrefs.GetBool("AddSkillSlot2", false);
        bOpenSkillADSlot = ObscuredPrefs.GetBool("OpenSkillADSlot", false);

        strUserID = ObscuredPrefs.GetString("UserID", "");
        strSocialID = ObscuredPrefs.GetString("SocialID", "");
        strCreateDate = ObscuredPrefs.GetString("CreateDate", DateTime.MinValue.ToString(DATE_FORMAT));
        ePVPRanking = (PVP_RANK)ObscuredPrefs.GetInt("PVPRank", 0);
        nRankPoint = ObscuredPrefs.GetInt("RankPoint", 0);
        nPVPWins = ObscuredPrefs.GetInt("Wins", 0);
        nPVPDraws = ObscuredPrefs.GetInt("Draws", 0);
        nPVPLoses = ObscuredPrefs.GetInt("Loses", 0);

        nCoin = ObscuredPrefs.GetInt("Coin", 0);
        nRuby = ObscuredPrefs.GetInt("Ruby", 0);
        nRoon = ObscuredPrefs.GetInt("Loon", 0);
        nRevolutionStone = ObscuredPrefs.GetInt("RevolutionStone", 0);
        nStatusPoint = ObscuredPrefs.GetInt("StatusPoint", 0);
        nWeaponCard = ObscuredPrefs.GetInt("WeaponCard", 0);
        nClothCard = ObscuredPrefs.GetInt("ClothCard", 0);
        nPetCard = ObscuredPrefs.GetInt("PetCard", 0);
        nWeaponNormalCard = ObscuredPrefs.GetInt("WeaponNormalCard", 0);
        nClothNormalCard = ObscuredPrefs.GetInt("ClothNormalCard", 0);

        nStatusAttackPointStep = ObscuredPrefs.GetInt("StatusAttackPointStep", 0);
        nStatusCriticalStep = ObscuredPrefs.GetInt("StatusCriticalStep", 0);
        nStatusHPStep = ObscuredPrefs.GetInt("StatusHPStep", 0);
        nUpgradeRunSpeedStep = ObscuredPrefs.GetInt("UpgradeRunSpeedStep", 0);
        // For MP retention and gold ("UpgradeGoldRatioStep") the key names differ from the field
        // names. OnlySave uses the same keys.
        nUpgradeMpRetentionStep = ObscuredPrefs.GetInt("UpgradeMPRetentionStep", 0);
        nUpgradeBlinkCoolStep = ObscuredPrefs.GetInt("UpgradeBlinkCoolStep", 0);
        nUpgradeGoldStep = ObscuredPrefs.GetInt("UpgradeGoldRatioStep", 0);
        nUpgradeRangeStep = ObscuredPrefs.GetInt("UpgradeRangeStep", 0);
        nUpgradeHPPotionStep = ObscuredPrefs.GetInt("UpgradeHPPotionStep", 0);
        nUpgradeReloadStep = ObscuredPrefs.GetInt("UpgradeReloadStep", 0);
        // Refreshes dicSteps from the values just loaded.
        StepsToDic();

        nWeapon = ObscuredPrefs.GetInt("WeaponSlot", ItemData.nWeaponID);
        nCloth = ObscuredPrefs.GetInt("ClothSlot", ItemData.nClothID);
        nPet = ObscuredPrefs.GetInt("PetSlot", -1);
        nWeapon_Idx = ObscuredPrefs.GetInt("Weapon_Idx", -1);
        nCloth_Idx = ObscuredPrefs.GetInt("Cloth_Idx", -1);
        nPet_Idx = ObscuredPrefs.GetInt("Pet_Idx", -1);
        strSkillSlot1 = ObscuredPrefs.GetString("SkillSlot1", "");
        strSkillSlot2 = ObscuredPrefs.GetString("SkillSlot2", "");
        strSkillSlot3 = ObscuredPrefs.GetString("SkillSlot3", "");
        strSkillSlot4 = ObscuredPrefs.GetString("SkillSlot4", "");
        strSkillSlot5 = ObscuredPrefs.GetString("SkillSlot5", "");
        strSkillSlot6 = ObscuredPrefs.GetString("SkillSlot6", "");
        nCurrentSkillPreset = ObscuredPrefs.GetInt("SkillPreset", 0);
        nInventoryCapacity = ObscuredPrefs.GetInt("InventoryCapacity", 40);

        fDamageToWorldBoss = ObscuredPrefs.GetFloat("DamageToWorldBoss", 0f);
        fDamageToLoonGolem = ObscuredPrefs.GetFloat("DamageToLoonGolem", 0f);
        // Writes into the existing arrays in place.
        nRemainDD[0] = ObscuredPrefs.GetInt("RemainDD_0", 1);
        nRemainDD[1] = ObscuredPrefs.GetInt("RemainDD_1", 1);
        nRemainDD_AR[0] = ObscuredPrefs.GetInt("RemainDD_AR_0", 2);
        nRemainDD_AR[1] = ObscuredPrefs.GetInt("RemainDD_AR_1", 2);

        // 스테이지 상태/별/챕터 보상은 한 자리 숫자 문자열, 기록은 ',' 로 나눈 초
        DigitsToList(ObscuredPrefs.GetString("StageStates", ""), liClearState);
        // The lists keep the sizes SetDefaults gave them. "2110" sets stages 1 to 4 to 2, 1, 1 and
        // 0 and leaves the rest alone, and a longer string is cut at the list's count.
        DigitsToList(ObscuredPrefs.GetString("StageStars", ""), liStars);
        DigitsToList(ObscuredPrefs.GetString("StarPresentCounts", ""), liStarPresents);
        // An empty save splits into one empty piece, which fails TryParse, so every stage keeps
        // float.MaxValue. The "R" format on the save side lets MaxValue read back as
        // "3.4028235E+38".
        string[] recs = ObscuredPrefs.GetString("StageClearRecs", "").Split(',');
        for (int i = 0; i < recs.Length && i < liClearRecs.Count; i++)
        {
            float f;
            if (float.TryParse(recs[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f)) liClearRecs[i] = f;
        }

        // A missing or unreadable date loads as DateTime.MinValue.
        DailyView_Once = LoadDate("DailyView_Once");
        DontView_Day = LoadDate("DontView_Day");
        DontBugReportView_Day = LoadDate("DontBugReportView_Day");
        Lobby_Double_Gold_Date = LoadDate("LobbyDoubleGoldDate");
        Playing_FirstTime = LoadDate("Playing_FirstTime");
        Playing_Time = LoadDate("Playing_Time");
        View_Ad_DD_ToDay = LoadDate("View_Ad_DD_ToDay");

        // The day lists hold ObscuredInt, so the digits go through a temporary int list of the
        // same length and are then copied in.
        List<int> checks = NewList(liDayChecks.Count, 0);
        DigitsToList(ObscuredPrefs.GetString("DayChecks", ""), checks);
        for (int i = 0; i < checks.Count; i++) liDayChecks[i] = checks[i];
        checks = NewList(liSpecialDayChecks.Count, 0);
        DigitsToList(ObscuredPrefs.GetString("SpecialDayChecks", ""), checks);
        for (int i = 0; i < checks.Count; i++) liSpecialDayChecks[i] = checks[i];
        nCheck_Days = ObscuredPrefs.GetInt("Check_Days", 0);
        nCheck_Weeks = ObscuredPrefs.GetInt("Check_Weeks", 0);
        nCheck_Months = ObscuredPrefs.GetInt("Check_Months", 0);
        nDailyLoopCount = ObscuredPrefs.GetInt("DailyLoopCount", 0);
        strPrevCheckedDate = ObscuredPrefs.GetString("PrevCheckedDate", DateTime.MinValue.ToString(DATE_FORMAT));
        strSpecialDailyDate = ObscuredPrefs.GetString("SpecialDailyDate", DateTime.MinValue.ToString(DATE_FORMAT));
        strSpecialDailyStartDate = ObscuredPrefs.GetString("SpecialDailyStartDate", DateTime.MinValue.ToString(DATE_FORMAT));

        nDailyPackOffset = ObscuredPrefs.GetInt("DailyPackOffset", -1);
        strDailyPackState = ObscuredPrefs.GetString("DailyPackState", "0000000000");
        strDailyPackPrevGetDate = ObscuredPrefs.GetString("DailyPackPrevGetDate", DateTime.MinValue.ToString(DATE_FORMAT));
        nOpenPackageState = ObscuredPrefs.GetInt("OpenPackageState", -1);
        nCurrOffGoldCount = ObscuredPrefs.GetInt("CurrOffGoldCount", 0);
        nMaxOffGoldCount = ObscuredPrefs.GetInt("MaxOffGoldCount", 20000);
        strPrevGamePostCheckDate = ObscuredPrefs.GetString("PrevGamePostCheckDate", DateTime.MinValue.ToString(DATE_FORMAT));

        // 아이템 상태, 스킬 레벨 : "이름:값,..."
        dicItemState.Clear();
        foreach (KeyValuePair<string, int> pair in ParamsToPairs(ObscuredPrefs.GetString("ItemStates", "")))
            dicItemState[pair.Key] = pair.Value;
        foreach (KeyValuePair<string, int> pair in ParamsToPairs(ObscuredPrefs.GetString("SkillStates", "")))
            SetSkillState(pair.Key, pair.Value);

        // HiddenStatus loads its own keys when an instance exists.
        if (HiddenStatus.Instance != null) HiddenStatus.Instance.Load();

        // 업적 : 상태는 id 순서대로 한 자리씩, 카운터는 "이름:값,..." (ServerlessManager 와 같은 형식)
        strArchiveState_Local = LoadString("ArchiveState_Local");
        // Character i holds the state of achievement id i + 1. For example, "0120" gives ids 1 to
        // 4 the states 0, 1, 2 and 0. Ids missing from dicArchs are skipped.
        for (int i = 0; i < strArchiveState_Local.Length; i++)
        {
            if (ArchiveDatas.dicArchs.ContainsKey(i + 1))
                ArchiveDatas.dicArchs[i + 1].nState = int.Parse(strArchiveState_Local.Substring(i, 1));
        }
        strArchiveParams_Local = LoadString("ArchiveParams_Local");
        // Every known counter is zeroed first and then overridden by the saved pairs. A saved name
        // that is not in strArchiveParams is added as a new key.
        for (int i = 0; i < ArchiveDatas.strArchiveParams.Length; i++)
            ArchiveDatas.dicArchiveParams[ArchiveDatas.strArchiveParams[i]] = 0;
        foreach (KeyValuePair<string, int> pair in ParamsToPairs(strArchiveParams_Local))
            ArchiveDatas.dicArchiveParams[pair.Key] = pair.Value;

        // The inventory comes from its binary save, after all prefs are read.
        UserInventoryCtrl.LoadInventory_Bin();
    }

    /// <summary>
    /// 서버 없이는 로컬 저장뿐.
    /// </summary>
    public static void Save()
    {
        // Same as DataSave: both write only to local storage.
        OnlySave();
    }

    /// <summary>
    /// 서버에서 받은 값을 로컬에 저장
    /// </summary>
    public static void DataSave()
    {
        OnlySave();
    }

    /// <summary>
    /// Mirrors Load key for key. CheckAccepts and LastPlayTime are written by their own methods
    /// instead.
    /// </summary>
    public static void OnlySave()
    {
        ObscuredPrefs.SetInt("LoginState", (int)eLoginState);
        ObscuredPrefs.SetString("NickName", strNickName);
        ObscuredPrefs.SetBool("TutorialSkip", bTutorialSkip);
        ObscuredPrefs.SetBool("bAutoMode", bAutoMode);
        ObscuredPrefs.SetBool("Tutorial", bTutorial);
        ObscuredPrefs.SetBool("SFX", bSFX);
        ObscuredPrefs.SetBool("BGM", bBGM);
        ObscuredPrefs.SetBool("Push", bPush);
        ObscuredPrefs.SetBool("MoveVPad", bMoveVPad);
        ObscuredPrefs.SetBool("AddSkillSlot2", bAddSkillSlot2);
        ObscuredPrefs.SetBool("OpenSkillADSlot", bOpenSkillADSlot);

        ObscuredPrefs.SetString("UserID", strUserID);
        ObscuredPrefs.SetString("SocialID", strSocialID);
        ObscuredPrefs.SetString("CreateDate", strCreateDate);
        ObscuredPrefs.SetInt("PVPRank", (int)ePVPRanking);
        ObscuredPrefs.SetInt("RankPoint", nRankPoint);
        ObscuredPrefs.SetInt("Wins", nPVPWins);
        ObscuredPrefs.SetInt("Draws", nPVPDraws);
        ObscuredPrefs.SetInt("Loses", nPVPLoses);

        ObscuredPrefs.SetInt("Coin", nCoin);
        ObscuredPrefs.SetInt("Ruby", nRuby);
        ObscuredPrefs.SetInt("Loon", nRoon);
        ObscuredPrefs.SetInt("RevolutionStone", nRevolutionStone);
        ObscuredPrefs.SetInt("StatusPoint", nStatusPoint);
        ObscuredPrefs.SetInt("WeaponCard", nWeaponCard);
        ObscuredPrefs.SetInt("ClothCard", nClothCard);
        ObscuredPrefs.SetInt("PetCard", nPetCard);
        ObscuredPrefs.SetInt("WeaponNormalCard", nWeaponNormalCard);
        ObscuredPrefs.SetInt("ClothNormalCard", nClothNormalCard);

        ObscuredPrefs.SetInt("StatusAttackPointStep", nStatusAttackPointStep);
        ObscuredPrefs.SetInt("StatusCriticalStep", nStatusCriticalStep);
        ObscuredPrefs.SetInt("StatusHPStep", nStatusHPStep);
        ObscuredPrefs.SetInt("UpgradeRunSpeedStep", nUpgradeRunSpeedStep);
        ObscuredPrefs.SetInt("UpgradeMPRetentionStep", nUpgradeMpRetentionStep);
        ObscuredPrefs.SetInt("UpgradeBlinkCoolStep", nUpgradeBlinkCoolStep);
        ObscuredPrefs.SetInt("UpgradeGoldRatioStep", nUpgradeGoldStep);
        ObscuredPrefs.SetInt("UpgradeRangeStep", nUpgradeRangeStep);
        ObscuredPrefs.SetInt("UpgradeHPPotionStep", nUpgradeHPPotionStep);
        ObscuredPrefs.SetInt("UpgradeReloadStep", nUpgradeReloadStep);

        ObscuredPrefs.SetInt("WeaponSlot", nWeapon);
        ObscuredPrefs.SetInt("ClothSlot", nCloth);
        ObscuredPrefs.SetInt("PetSlot", nPet);
        ObscuredPrefs.SetInt("Weapon_Idx", nWeapon_Idx);
        ObscuredPrefs.SetInt("Cloth_Idx", nCloth_Idx);
        ObscuredPrefs.SetInt("Pet_Idx", nPet_Idx);
        ObscuredPrefs.SetString("SkillSlot1", strSkillSlot1);
        ObscuredPrefs.SetString("SkillSlot2", strSkillSlot2);
        ObscuredPrefs.SetString("SkillSlot3", strSkillSlot3);
        ObscuredPrefs.SetString("SkillSlot4", strSkillSlot4);
        ObscuredPrefs.SetString("SkillSlot5", strSkillSlot5);
        ObscuredPrefs.SetString("SkillSlot6", strSkillSlot6);
        ObscuredPrefs.SetInt("SkillPreset", nCurrentSkillPreset);
        ObscuredPrefs.SetInt("InventoryCapacity", nInventoryCapacity);

        ObscuredPrefs.SetFloat("DamageToWorldBoss", fDamageToWorldBoss);
        ObscuredPrefs.SetFloat("DamageToLoonGolem", fDamageToLoonGolem);
        ObscuredPrefs.SetInt("RemainDD_0", nRemainDD[0]);
        ObscuredPrefs.SetInt("RemainDD_1", nRemainDD[1]);
        ObscuredPrefs.SetInt("RemainDD_AR_0", nRemainDD_AR[0]);
        ObscuredPrefs.SetInt("RemainDD_AR_1", nRemainDD_AR[1]);

        // Stage lists are written one digit per entry with no separator, which is the format
        // DigitsToList reads. Each value must stay within 0 to 9 to read back into the right
        // entry.
        ObscuredPrefs.SetString("StageStates", string.Join("", liClearState));
        ObscuredPrefs.SetString("StageStars", string.Join("", liStars));
        ObscuredPrefs.SetString("StarPresentCounts", string.Join("", liStarPresents));
        // "R" with the invariant culture writes floats that parse back exactly on any machine.
        ObscuredPrefs.SetString("StageClearRecs", string.Join(",", liClearRecs.ConvertAll(f => f.ToString("R", System.Globalization.CultureInfo.InvariantCulture))));

        SaveDate("DailyView_Once", DailyView_Once);
        SaveDate("DontView_Day", DontView_Day);
        SaveDate("DontBugReportView_Day", DontBugReportView_Day);
        SaveDate("LobbyDoubleGoldDate", Lobby_Double_Gold_Date);
        SaveDate("Playing_FirstTime", Playing_FirstTime);
        SaveDate("Playing_Time", Playing_Time);
        SaveDate("View_Ad_DD_ToDay", View_Ad_DD_ToDay);

        // ObscuredInt values are converted to int before joining.
        ObscuredPrefs.SetString("DayChecks", string.Join("", liDayChecks.ConvertAll(c => (int)c)));
        ObscuredPrefs.SetString("SpecialDayChecks", string.Join("", liSpecialDayChecks.ConvertAll(c => (int)c)));
        ObscuredPrefs.SetInt("Check_Days", nCheck_Days);
        ObscuredPrefs.SetInt("Check_Weeks", nCheck_Weeks);
        ObscuredPrefs.SetInt("Check_Months", nCheck_Months);
        ObscuredPrefs.SetInt("DailyLoopCount", nDailyLoopCount);
        ObscuredPrefs.SetString("PrevCheckedDate", strPrevCheckedDate);
        ObscuredPrefs.SetString("SpecialDailyDate", strSpecialDailyDate);
        ObscuredPrefs.SetString("SpecialDailyStartDate", strSpecialDailyStartDate);

        ObscuredPrefs.SetInt("DailyPackOffset", nDailyPackOffset);
        ObscuredPrefs.SetString("DailyPackState", strDailyPackState);
        ObscuredPrefs.SetString("DailyPackPrevGetDate", strDailyPackPrevGetDate);
        ObscuredPrefs.SetInt("OpenPackageState", nOpenPackageState);
        ObscuredPrefs.SetInt("CurrOffGoldCount", nCurrOffGoldCount);
        ObscuredPrefs.SetInt("MaxOffGoldCount", nMaxOffGoldCount);
        ObscuredPrefs.SetString("PrevGamePostCheckDate", strPrevGamePostCheckDate);

        // Pairs are written as "name:value" joined by commas, the format ParamsToPairs reads.
        ObscuredPrefs.SetString("ItemStates", PairsToParams(dicItemState));
        ObscuredPrefs.SetString("SkillStates", PairsToParams(dicSkillState));

        // Other stores save after the prefs: achievements, then HiddenStatus and CustomADDateUser
        // when present, the binary inventory, and pets when an object named "PetDB" is found in
        // the scene.
        SaveArch();
        if (HiddenStatus.Instance != null) HiddenStatus.Instance.Save();
        if (CustomADDateUser.Instance != null) CustomADDateUser.Instance.Save();
        UserInventoryCtrl.SaveInventory_Bin();
        // 펫 레벨업은 AppData.Save 만 부른다 (CollectionPopup.OnBtnPetLevelUp)
        GameObject petdb = GameObject.Find("PetDB");
        if (petdb != null) petdb.GetComponent<PetDB>().Save_Bin();
    }

    /// <summary>
    /// 업적 상태와 카운터를 ServerlessManager 가 서버에 보내는 형식으로 저장. 읽기 전(비어 있을 때)에는 쓰지 않는다.
    /// </summary>
    public static void SaveArch()
    {
        if (ArchiveDatas.dicArchs.Count > 0)
        {
            string _state = "";
            // Writes one digit per id from 1 to Count, the layout Load reads back. Ids are looked
            // up as 1..Count, so the table must be numbered without gaps.
            for (int i = 0; i < ArchiveDatas.dicArchs.Count; i++)
                _state += string.Format("{0}", ArchiveDatas.dicArchs[i + 1].nState);
            strArchiveState_Local = _state;
            SaveString("ArchiveState_Local", strArchiveState_Local);
        }
        if (ArchiveDatas.dicArchiveParams.Count > 0)
        {
            // Counters use the same "name:value" format as item and skill states.
            strArchiveParams_Local = PairsToParams(ArchiveDatas.dicArchiveParams);
            SaveString("ArchiveParams_Local", strArchiveParams_Local);
        }
    }

    /// <summary>
    /// OnlySave does not write this key; only this method does. Load and LoadCheckAccept read it.
    /// </summary>
    public static void SaveCheckAccept()
    {
        ObscuredPrefs.SetBool("CheckAccepts", bCheckAccepts);
    }

    public static void LoadCheckAccept()
    {
        bCheckAccepts = ObscuredPrefs.GetBool("CheckAccepts", false);
    }

    /// <summary>
    /// 마지막 플레이 시간 (오프라인 골드 계산)
    /// </summary>
    public static void SaveLastedTime(DateTime _time)
    {
        // The "LastPlayTime" key is written only here, and at once, outside OnlySave.
        LastPlay_Time = _time;
        SaveDate("LastPlayTime", _time);
    }

    public static void LoadLastedTime()
    {
        // Gives MinValue when nothing was ever saved.
        LastPlay_Time = LoadDate("LastPlayTime");
    }

    public static void SaveString(string _key, string _value)
    {
        ObscuredPrefs.SetString(_key, _value);
    }

    public static string LoadString(string _key)
    {
        return ObscuredPrefs.GetString(_key, "");
    }

    public static void ReSetString(string _key)
    {
        // Stores an empty string rather than deleting the key, so LoadString then returns "" just
        // as it does for a missing key.
        ObscuredPrefs.SetString(_key, "");
    }

    /// <summary>
    /// 처음 상태로 : 값, 인벤토리, 우편, 펫, 업적, 히든 업적, 광고 날짜, 스킬 레벨
    /// </summary>
    public static void ResetData()
    {
        // Defaults come first, and then the stores that SetDefaults leaves alone are cleared.
        SetDefaults();
        UserInventory.Clear_Bin();
        PostBox.Clear("");
        liPets.Clear();
        if (PetDB.dicNexts.Count > 0) PetDB.Clear("");
        ArchiveDatas.Clear();
        // After ArchiveDatas.Clear, any achievements still listed get state 0, and each known
        // counter is set to 0.
        foreach (ArchiveDatas.ArchiveData data in ArchiveDatas.dicArchs.Values) data.nState = 0;
        for (int i = 0; i < ArchiveDatas.strArchiveParams.Length; i++)
            ArchiveDatas.dicArchiveParams[ArchiveDatas.strArchiveParams[i]] = 0;
        // The keys are copied to a list first, because assigning through the dictionary while
        // enumerating its Keys would throw. Levels become 0 and the names stay.
        List<ObscuredString> keys = new List<ObscuredString>(dicSkillState.Keys);
        for (int i = 0; i < keys.Count; i++) dicSkillState[keys[i]] = 0;
        if (HiddenStatus.Instance != null) HiddenStatus.Instance.Init(true);
        if (CustomADDateUser.Instance != null) CustomADDateUser.Instance.ReSet();
        // Written to storage immediately. The other reset values stay in memory until Save runs.
        SaveLastedTime(DateTime.MinValue);
        ObscuredPrefs.SetInt("SpecialDayCount", 0);    // 특별 출석 일수는 RobySceneCtrl 이 직접 저장한다
    }

    static void StepsToDic()
    {
        // Reads the step fields as they are now, so call it after those fields are set.
        ObscuredInt[] steps = { nUpgradeRunSpeedStep, nUpgradeMpRetentionStep, nUpgradeBlinkCoolStep, nUpgradeGoldStep, nUpgradeRangeStep, nUpgradeHPPotionStep, nUpgradeReloadStep };
        for (int i = 0; i < strStepNames.Length; i++) dicSteps[strStepNames[i]] = steps[i];
    }

    static List<int> NewList(int _count, int _value)
    {
        List<int> li = new List<int>();
        for (int i = 0; i < _count; i++) li.Add(_value);
        return li;
    }

    static void DigitsToList(string _digits, List<int> _list)
    {
        // For example, "2110" on a four-entry list gives 2, 1, 1 and 0. Characters past the end of
        // the list are ignored, and entries past the end of the string keep their values.
        for (int i = 0; i < _digits.Length && i < _list.Count; i++) _list[i] = _digits[i] - '0';
    }

    // "이름:값,..." 읽기와 쓰기 (아이템 상태, 스킬 레벨, 업적 카운터, CustomFlagUser)
    public static List<KeyValuePair<string, int>> ParamsToPairs(string _params)
    {
        List<KeyValuePair<string, int>> li = new List<KeyValuePair<string, int>>();
        // For example, "sword:1,shield:0" gives (sword, 1) and (shield, 0). A piece without
        // exactly one ':' is skipped, including the single piece an empty string gives. A
        // non-numeric value makes int.Parse throw.
        foreach (string param in _params.Split(','))
        {
            string[] temp = param.Split(':');
            if (temp.Length == 2) li.Add(new KeyValuePair<string, int>(temp[0], int.Parse(temp[1])));
        }
        return li;
    }

    public static string PairsToParams<K, V>(IEnumerable<KeyValuePair<K, V>> _pairs)
    {
        List<string> li = new List<string>();
        // Writes the reverse form; an empty collection gives "".
        foreach (KeyValuePair<K, V> pair in _pairs) li.Add(string.Format("{0}:{1}", pair.Key, pair.Value));
        return string.Join(",", li);
    }

    static void SaveDate(string _key, DateTime _date)
    {
        ObscuredPrefs.SetString(_key, _date.ToString(DATE_FORMAT));
    }

    static DateTime LoadDate(string _key)
    {
        DateTime date;
        // DateTime.TryParse reads with the current culture. Unreadable or missing text gives
        // MinValue.
        return DateTime.TryParse(ObscuredPrefs.GetString(_key, ""), out date) ? date : DateTime.MinValue;
    }
    #endregion

    #region 스테이지
    /// <summary>
    /// Stage numbers are 1-based, so stage 1 is index 0. A number outside 1..Count throws
    /// ArgumentOutOfRangeException, and the same holds for the setters and the chapter accessors
    /// below.
    /// </summary>
    public static int GetStageState(int _stage) { return liClearState[_stage - 1]; }
    // (이름 그대로: 호출하는 곳이 모두 SetStageStage)
    public static void SetStageStage(int _stage, int _state) { liClearState[_stage - 1] = _state; }
    public static int GetStageStar(int _stage) { return liStars[_stage - 1]; }
    public static void SetStageStar(int _stage, int _star) { liStars[_stage - 1] = _star; }
    public static float GetStageClearRec(int _stage) { return liClearRecs[_stage - 1]; }
    public static void SetStageClearRec(int _stage, float _sec) { liClearRecs[_stage - 1] = _sec; }
    // 챕터 1~10
    public static int GetStarPresentCount(int _chapter) { return liStarPresents[_chapter - 1]; }
    public static void SetStarPresentCount(int _chapter, int _count) { liStarPresents[_chapter - 1] = _count; }
    #endregion

    #region 아이템, 스킬
    public static ItemData GetItemData(int _id)
    {
        ItemData data;
        // Returns null for an unknown id.
        return ItemData.dicItemDB.TryGetValue(_id, out data) ? data : null;
    }

    public static int GetItemState(string _name)
    {
        int state;
        // Returns 0, meaning not owned, for an unknown name.
        return dicItemState.TryGetValue(_name, out state) ? state : 0;
    }

    public static void SetItemState(string _name, int _state)
    {
        dicItemState[_name] = _state;
    }

    public static int GetSkillState(string _name)
    {
        ObscuredInt state;
        // The string converts implicitly to the ObscuredString key. A skill that is not in the
        // table reads as level 0.
        return dicSkillState.TryGetValue(_name, out state) ? (int)state : 0;
    }

    public static void SetSkillState(string _name, int _state)
    {
        dicSkillState[_name] = _state;
    }
    #endregion

    #region 펫
    public static PetDB.PetDatas.PetData GetPetInfo(string _name)
    {
        PetDB.PetDatas.PetData data;
        // Returns null for an unknown pet.
        return liPets.TryGetValue(_name, out data) ? data : null;
    }

    public static void SetPetInfo(string _name, PetDB.PetDatas.PetData _data)
    {
        liPets[_name] = _data;
    }

    /// <summary>
    /// 펫 애드온 룰렛 : 공격력, 공격 속도, 쿨타임 단계를 0~10 으로 다시 뽑는다 (게이지 10칸)
    /// </summary>
    public static void InitPetAddon(string _name)
    {
        // Random.Range with ints excludes the upper bound, so each step lands in 0 to 10. The pet
        // must already be in liPets, or data is null.
        PetDB.PetDatas.PetData data = GetPetInfo(_name);
        data.nAddAttackStep = UnityEngine.Random.Range(0, 11);
        data.nAddNormalRatioStep = UnityEngine.Random.Range(0, 11);
        data.nAddCooldownStep = UnityEngine.Random.Range(0, 11);
    }

    // 애드온 한 단계에 공격력 +5%
    public static float GetPetAddAttackRatio(string _name) { return GetPetInfo(_name).nAddAttackStep * 0.05f; }
    // 기본 공격 주기 2.5 초에서 빼는 초 : 한 단계에 0.1 초
    public static float GetPetAddNormalAttackRatio(string _name) { return GetPetInfo(_name).nAddNormalRatioStep * 0.1f; }
    // 스킬 배율 : 레벨(nStep) 마다 fSkillRatioStep
    public static float GetPetSkillRatio(string _name)
    {
        PetDB.PetDatas.PetData data = GetPetInfo(_name);
        // Level 1 gives the base ratio. With fSkillRatio 1.5, fSkillRatioStep 0.1 and nStep 3, the
        // result is 1.5 + 0.1 × 2 = 1.7.
        return data.fSkillRatio + data.fSkillRatioStep * (data.nStep - 1);
    }

    /// <summary>
    /// isPercent : 애드온 단계(한 단계 5%)로 줄인 쿨타임. 아니면 레벨(nStep)마다 fCooltimeStep 씩 줄어드는 몫(0 이하).
    /// 둘을 더하면 전체 쿨타임 (CollectionPopup).
    /// </summary>
    public static float GetPetSkillCooltime(string _name, bool isPercent)
    {
        PetDB.PetDatas.PetData data = GetPetInfo(_name);
        if (isPercent)
            return data.fCooltime * (1f - data.nAddCooldownStep * 0.05f);
        // For example, fCooltimeStep 0.5 at nStep 3 gives -1, so the total shown is 8 + (-1) = 7.
        return -data.fCooltimeStep * (data.nStep - 1);
    }
    #endregion

    #region 능력치 공식
    // 등급(0~4)의 무기/옷 기준값 : 아이템 표에서 그 등급의 가장 큰 값
    static float GetGradeValue(ItemData.ItemType _type, int _level, Func<ItemData, float> _value)
    {
        // Starts at 0, so a level with no item of the given type yields 0.
        float ret = 0f;
        foreach (ItemData data in ItemData.dicItemDB.Values)
        {
            if (data.eType == _type && data.nLevel == _level) ret = Mathf.Max(ret, _value(data));
        }
        return ret;
    }

    // 강화 한 단계에 등급 기준값의 10%
    public static float GetWeaponUpgradeAttack(int _level, int _upgrade) { return GetGradeValue(ItemData.ItemType.Item_Weapon, _level, d => d.fAttack) * 0.1f * _upgrade; }
    /// <summary>
    /// For example, a grade attack of 20 at +3 gives 20 + 20 × 0.1 × 3 = 26.
    /// </summary>
    public static float GetWeaponAttack(int _level, int _upgrade) { return GetGradeValue(ItemData.ItemType.Item_Weapon, _level, d => d.fAttack) + GetWeaponUpgradeAttack(_level, _upgrade); }
    public static float GetClothUpgardeHP(int _level, int _upgrade) { return GetGradeValue(ItemData.ItemType.Item_Cloth, _level, d => d.fMaxHP) * 0.1f * _upgrade; }
    public static float GetClothHealthPoint(int _level, int _upgrade) { return GetGradeValue(ItemData.ItemType.Item_Cloth, _level, d => d.fMaxHP) + GetClothUpgardeHP(_level, _upgrade); }

    // 치명 범위 : 아래 등급의 최대 ~ 이 등급의 최대 (아이템 표의 Critical)
    public static float GetWeaponMaxCritical(int _level) { return GetGradeValue(ItemData.ItemType.Item_Weapon, _level, d => d.fCritical); }
    /// <summary>
    /// Level 0 has no lower grade, so its range starts at 0.
    /// </summary>
    public static float GetWeaponMinCritical(int _level) { return _level > 0 ? GetWeaponMaxCritical(_level - 1) : 0f; }
    /// <summary>
    /// The float overload of Random.Range can return either end of the range.
    /// </summary>
    public static float SetWeaponCritical(int _level) { return UnityEngine.Random.Range(GetWeaponMinCritical(_level), GetWeaponMaxCritical(_level)); }

    // 강화 성공 확률 : +0 에서 100%, 한 단계에 5% 씩 내려가고 최소 5%
    public static float GetUpgradePercent(int _upgrade) { return Mathf.Max(1f - _upgrade * 0.05f, 0.05f); }

    /// <summary>
    /// { 공격력, 치명(%), 체력 } : 기본값 + 스탯 단계 (PvPAICtrl.ApplyStatus 와 같은 식) + 장착 무기/옷과 그 강화
    /// </summary>
    public static object[] GetPlayerStatus()
    {
        // For example, attack step 5, critical step 4 and HP step 10 give 1 + 0.5 = 1.5, 2 + 2 = 4
        // and 25 + 10 = 35 before equipment is added.
        float fAtt = fDefaultPlayerAtt + nStatusAttackPointStep * 0.1f;
        float fCri = fDefaultPlayerCritical + nStatusCriticalStep * 0.5f;
        float fHP = fDefaultPlayerHP + nStatusHPStep * 1f;

        ItemData weapon = GetItemData(nWeapon);
        if (weapon != null)
        {
            UserInventory.Inventory.InventoryCell cell = GetEquipCell(nWeapon_Idx);
            // Adds the item's own attack, plus the upgrade bonus from its grade's base value when
            // an equipped inventory cell is found.
            fAtt += weapon.fAttack + (cell != null ? GetWeaponUpgradeAttack(weapon.nLevel, cell.Upgrade) : 0f);
            // A cell's rolled critical replaces the item's table critical rather than adding to
            // it.
            fCri += cell != null ? cell.Critical : weapon.fCritical;
        }
        ItemData cloth = GetItemData(nCloth);
        if (cloth != null)
        {
            UserInventory.Inventory.InventoryCell cell = GetEquipCell(nCloth_Idx);
            fHP += cloth.fMaxHP + (cell != null ? GetClothUpgardeHP(cloth.nLevel, cell.Upgrade) : 0f);
        }
        // Boxed floats in the order attack, critical, HP; callers cast each one back.
        return new object[] { fAtt, fCri, fHP };
    }

    static UserInventory.Inventory.InventoryCell GetEquipCell(int _idx)
    {
        // Reads ItemStates.liInven. An index of -1, or any index past the end, gives null.
        return (0 <= _idx && _idx < ItemStates.liInven.Count) ? ItemStates.liInven[_idx] : null;
    }

    public static float GetPlayerDm(GameObject _player)
    {
        // Reads the attack value already stored on the player's PlayerCtrl info.
        return (float)_player.GetComponent<PlayerCtrl>().info.fAtt;
    }

    public static float GetPlayerSkillDm(GameObject _player, SkillBaseCtrl _skill)
    {
        // For example, attack 10 with fDamageRatio 1.5 gives 15.
        return GetPlayerDm(_player) * _skill.fDamageRatio;
    }

    /// <summary>
    /// 플레이어 치명 확률에서 맞는 몬스터의 치명 저항(fUnCritical)을 뺀다.
    /// </summary>
    public static bool IsPlayerCriticalAttack(GameObject _target, GameObject _player)
    {
        float fCri = (float)_player.GetComponent<PlayerCtrl>().info.fCritical;
        MonsterBase mob = _target != null ? _target.GetComponent<MonsterBase>() : null;
        if (mob != null)
            fCri -= (float)mob.info.fUnCritical;
        // Random.value lies in 0 to 1, so fCri works as a probability. A value of 0.25 after
        // resistance hits about one time in four, and 0 or less never hits.
        return UnityEngine.Random.value < fCri;
    }

    public static bool IsDoubleGold()
    {
        // Double gold lasts until the stored end date; the MinValue default means never.
        return GameTime.Now < Lobby_Double_Gold_Date;
    }
    #endregion

    #region 우편, 패키지, 히든 선물
    /// <summary>
    /// 우편 한 통 : "id+개수/id+개수/", 받은 시각부터 7일. 키는 초 단위로, 겹치면 1분 뒤로 (PostBox 와 같은 규칙)
    /// </summary>
    public static void SendPost_LocalToLocal(string _body, string _present)
    {
        DateTime now = GameTime.Now;
        // Milliseconds are dropped, so keys are whole seconds.
        DateTime _time = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        // For example, two mails sent at 12:00:05 are keyed 12:00:05 and 12:01:05.
        while (liPosts.ContainsKey(_time))
            _time = _time.AddMinutes(1);

        PostBox.PostDatas.PostData _data = new PostBox.PostDatas.PostData();
        _data.bRecv = false;
        _data.strSender = "GM";
        _data.strReciver = strUserID;
        _data.strBody = _body;
        _data.present = _present;
        _data.RecvTime = _time.ToString(DATE_FORMAT);
        // The mail expires seven days after its key time.
        _data.MaxTime = _time.AddDays(7).ToString(DATE_FORMAT);
        liPosts.Add(_time, _data);
    }

    /// <summary>
    /// 데일리 패키지 : 산 날(0일차, InAppManager)의 보상을 날이 바뀔 때마다 하루씩 우편으로, 다 받으면 다시 살 수 있다.
    /// </summary>
    public static void CheckDailyPackage()
    {
        // -1 means no package is running.
        if (nDailyPackOffset == -1)
            return;

        // DateTime.Parse reads the stored date with the current culture.
        DateTime prev = DateTime.Parse(strDailyPackPrevGetDate);
        DateTime now = GameTime.Now;
        // Takes one step per calendar day passed since the last delivery, capped at the last day.
        // For example, a package bought with offset 0 on day 1 and opened on day 4 gives offsets
        // 1, 2 and 3, three mails, and characters 1 to 3 set to '1'.
        while (prev.Date < now.Date && nDailyPackOffset + 1 < nDailyPackDayCount)
        {
            prev = prev.AddDays(1);
            nDailyPackOffset += 1;
            char[] state = ((string)strDailyPackState).ToCharArray();
            state[nDailyPackOffset] = '1';
            strDailyPackState = new string(state);
            // Inside the loop the last-delivery date is set to now, so the next call counts days
            // from today.
            strDailyPackPrevGetDate = now.ToString(DATE_FORMAT);
            // Each day's mail carries 55000 coins and 600 ruby.
            SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_Package_Daily2"), string.Format("{0}+55000/{1}+600/", ItemData.nCoinID, ItemData.nRubyID));
        }
        // After the tenth day (offset 9, since 9 + 1 = 10) the package ends and can be bought
        // again.
        if (nDailyPackOffset + 1 >= nDailyPackDayCount)
            nDailyPackOffset = -1;
        // Saves on every call that gets past the -1 check, even when no day was due.
        Save();
    }

    /// <summary>
    /// 게임 속 히든 선물 상태 (서버 표). 0 이면 받을 수 있음, 표에 없으면 받을 수 없음.
    /// </summary>
    public static int CheckHWIGState(string _name)
    {
        int state;
        // Returns 1 for any name not in the table.
        return dicHWIGState.TryGetValue(_name, out state) ? state : 1;
    }
    #endregion

    #region 플레이어, 계산 도구
    /// <summary>
    /// 플레이어 프리팹 "Prefabs/Player" 로 만든다. 옷은 그림뿐이라 이름만 받는다. 로비에서는 자동 이동(AutoPlayerInRoby)을 붙인다. 장착한 펫(nPet)도 함께 만든다.
    /// </summary>
    public static GameObject CreatePlayer(string _cloth, bool _lobby)
    {
        // Loads the prefab from Resources on each call. The pet is made by PetBase.CreatePet and
        // is not returned.
        GameObject player = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Player"));
        player.name = "Player";
        if (_lobby)
            player.AddComponent<AutoPlayerInRoby>();
        PetBase.CreatePet();
        return player;
    }

    public static GameObject FindPlayer()
    {
        // Finds the player by the tag "Player", not by the name set in CreatePlayer, so the
        // prefab's tag decides the result.
        return GameObject.FindGameObjectWithTag("Player");
    }

    // 서버에 보낼 날짜 문자열 : 기기 형식에 상관없이 "yyyy-MM-dd HH:mm:ss"
    public static string FuckingDateFormat(string _date)
    {
        // Throws FormatException on text it cannot read.
        return DateTime.Parse(_date).ToString(DATE_FORMAT);
    }

    // A 에서 B 로 가는 단위 벡터
    public static Vector2 GetNormal2D_AtoB(Vector3 _a, Vector3 _b)
    {
        // Drops z. Equal points give a zero vector, which is what Vector2.normalized returns for
        // very small vectors.
        return ((Vector2)(_b - _a)).normalized;
    }

    public static Vector3 Bazier_3(float _t, Vector3 _a, Vector3 _b, Vector3 _c)
    {
        // Quadratic Bezier: at t = 0.5 it gives 0.25a + 0.5b + 0.25c, and it passes through a at t
        // = 0 and c at t = 1.
        float u = 1f - _t;
        return u * u * _a + 2f * u * _t * _b + _t * _t * _c;
    }

    public static Vector3 Bazier_4(float _t, Vector3 _a, Vector3 _b, Vector3 _c, Vector3 _d)
    {
        float u = 1f - _t;
        // Cubic Bezier: at t = 0.5 it gives 0.125a + 0.375b + 0.375c + 0.125d.
        return u * u * u * _a + 3f * u * u * _t * _b + 3f * u * _t * _t * _c + _t * _t * _t * _d;
    }

    public static class RandomShuffle
    {
        public static void ShuffleList<T>(ref List<T> _list)
        {
            // Fisher-Yates from the end. The int Random.Range excludes i + 1, so j runs from 0 to
            // i inclusive.
            for (int i = _list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = _list[i];
                _list[i] = _list[j];
                _list[j] = temp;
            }
        }
    }
    #endregion
}
