/*
 * Runs one stage of play: it resets the per-stage AppData flags, creates the player and stage, and
 * then keeps the HUD (coins, runes, bullets, HP bar, MP pips, timer) in step through two per-frame
 * coroutines. RefleshPlayerInfo is the loop that detects the end of play: when HP reaches zero it
 * calls Failed, and when the kill goal is met it sets AppData.bClearProc. Clear banks the rewards,
 * updates stars and hidden statistics, advances the current stage and saves. Several coroutines
 * share one red overlay (imgHit): hit flashes, the low-HP heartbeat glow, trap glows and warning
 * glows. Their Coroutine fields are reset to null by each coroutine when it finishes, so a null
 * field means that effect is idle.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Navigation4Tilemap;
using CodeStage.AntiCheat.ObscuredTypes;
public class MainSceneCtrl : MonoBehaviour
{
    /// <summary>
    /// Only its Count is read here: the kill-goal clear check in RefleshPlayerInfo needs at least
    /// one entry.
    /// </summary>
    public List<GameObject> Monsters = new List<GameObject>();
    public ObjectPool Coins = new ObjectPool();
    /// <summary>
    /// The kill goal: the stage counts as won once the player's nCurrentKillCount reaches this
    /// value.
    /// </summary>
    public int nWantKillCount;
    public int nMaxMonsterCount = 10;
    public int nMaxCoinCount = 10;
    public int nMaxBulletCount = 10;
    /// <summary>
    /// Both flags start true and are read in Clear, where they gate the hidden statistics for stage
    /// 46 (bDontSkill) and stage 90 (bDontCloth).
    /// </summary>
    public bool bDontSkill = true;
    public bool bDontCloth = true;

    public Text txtCoin;
    public Text txtHP;
    public Text txtRoon;
    public Text txtStage;
    public Text txtTotalTimer;
    public Text txtBullet;
    public Sprite noneSelected;
    /// <summary>
    /// Incremented once per Failed call.
    /// </summary>
    public int nDie;
    /// <summary>
    /// Reset to zero and then accumulated each frame by TotalTimerInStage. Clear compares it with
    /// the stored best time for the stage.
    /// </summary>
    public float fStagePlayTime;

    /// <summary>
    /// First-clear coin bonus, indexed by stage number minus one, with one row per ten stages. For
    /// example, clearing stage 23 for the first time adds FirstClearCoin[22] = 157 to the stage
    /// gold.
    /// </summary>
    int[] FirstClearCoin =
    {
        100, 110, 121, 133, 146, 161, 177, 195, 214, 236,
        130, 143, 157, 173, 190, 209, 230, 253, 279, 307,
        160, 176, 194, 213, 234, 258, 283, 312, 343, 377,
        190, 209, 230, 253, 278, 306, 337, 370, 407, 448,
        220, 242, 266, 293, 322, 354, 390, 429, 472, 519,
        250, 275, 303, 333, 366, 403, 443, 487, 536, 589,
        280, 308, 339, 373, 410, 451, 496, 546, 600, 660,
        310, 341, 375, 413, 454, 499, 549, 604, 665, 731,
        340, 374, 411, 453, 498, 548, 602, 663, 729, 802,
        370, 407, 448, 492, 542, 596, 655, 721, 793, 872,
    };

    public string strBGM = "";

    void Start()
    {
        SoundManager.Instance.SetOriginalVolume("sfx_mon_die_01", 1.0f);
        SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshSFXVolum();
        string[] strCandi = new[] { "bgm_stage_02", "bgm_stage_02" };
        // Random.Range with int bounds excludes the upper bound, so the index is 0 or 1.
        strBGM = strCandi[Random.Range(0, 2)];
        SoundManager.Instance.Stop("bgm_lobi_01");
        SoundManager.Instance.Stop("bgm_stage_choice_01"); 
        SoundManager.Instance.Play(strBGM);
        CautionPopup.SetActive(false);
        AppData.bBossAction = false;
        // Auto mode is persisted through ObscuredPrefs by OnOffAutoMode, so the previous choice
        // carries into a new stage.
        AppData.bAutoMode = ObscuredPrefs.GetBool("bAutoMode");
        AppData.bCancelBoomAction = false;
        AppData.bBossStopAction = false;
        AppData.bBossActionBeforeBattle = false;
        AppData.bBossActionAfterBattle = false;
        AppData.bCancelBoomAction = false;
        // Per-stage counters start fresh. The combo starts at -1, and the previous hit time starts
        // at MinValue, so the first hit has no real predecessor.
        AppData.nGoldInStage = 0;
        AppData.nComboInStage = -1;
        AppData.prevHitTime = System.DateTime.MinValue;
        AppData.currHitTime = System.DateTime.Now;
        AppData.eMainMode = AppData.MAIN_MODE.Main_StageMode;
        nDie = 0;
        
        // The player is created here only when bNetMode is false. The auto-mode branch below reads
        // Player in either case.
        if (!AppData.bNetMode)
        {
            Player = AppData.CreatePlayer((AppData.GetItemData(AppData.nCloth)).strName, false);
            Player.GetComponent<PlayerCtrl>().bAuto = false;
            Player.GetComponent<PlayerCtrl>().Init();
            // Init runs before the position is set. InitAfterPlayerCreate must follow, because it
            // hands this transform to the navigation map and the minimap.
            Player.transform.position = Vector3.zero;
            
            InitAfterPlayerCreate();
        }
        imgDie.gameObject.SetActive(false);
        Debuff.SetActive(false);
        HWIGState.SetActive(false);
        if (AppData.bAutoMode)
        {
            Player.GetComponent<PlayerCtrl>().StartAutoStage();
        }
        // These calls apply the stored minimap and auto-mode states to the UI, without toggling
        // them.
        RefleshMinimap();
        RefleshAutoMode();
    }

    /// <summary>
    /// Sets up everything that needs Player: it starts the HUD refresh loop and the stage timer,
    /// builds the stage, and wires the skill buttons. Calling it again would add a second set of
    /// button listeners and start more coroutines.
    /// </summary>
    public void InitAfterPlayerCreate()
    {
        StartCoroutine(RefleshPlayerInfo());
        GameObject.Find("LoadEffect").GetComponent<ToMainLoadingEffect>().Fire();

        if ((int)AppData.eMainMode == (int)AppData.MAIN_MODE.Main_StageMode)
        {
            // In stage mode, the stage is built first. The navigation map is then initialized on
            // the same builder object and given the player's transform to track.
            builder.GetComponent<StageBuilder>().Init((int)AppData.nCurrentStageNum);
            builder.gameObject.GetComponent<Navigation4Tilemap.Navigation4Tilemap>().initNavigationMap();
            builder.gameObject.GetComponent<Navigation4Tilemap.Navigation4Tilemap>().player = Player.transform;
        }

        // These two lines turn the absolute stage number into a round and a stage in that round.
        // Stage 23 gives round (22/10)+1 = 3 and stage (22%10)+1 = 3, shown as 3-3; stage 10 gives
        // 1-10.
        int nRoundNum = ((int)AppData.nCurrentStageNum - 1) / 10 + 1;
        int nStageNum = ((int)AppData.nCurrentStageNum - 1) % 10 + 1;
        txtStage.text = string.Format("关卡 {0}-{1}", nRoundNum, nStageNum);

        RefleshSkillSlot();
        // Buttons 0 to 2 fire the three skills of the active preset. Button 3 is the blink, with
        // its own cooldown path.
        skillbuttons[0].onClick.AddListener(() => CoolDown(0));
        skillbuttons[1].onClick.AddListener(() => CoolDown(1));
        skillbuttons[2].onClick.AddListener(() => CoolDown(2));
        skillbuttons[3].onClick.AddListener(() => OnBlinkCoolTimer());            
        Camera.main.gameObject.GetComponent<CamCtrl>().CheckPlayer();
        //스테이지 미니맵에 캐릭 위치표시
        AddMiniPlayer(Player);      
        StartCoroutine(TotalTimerInStage());
    }

    /// <summary>
    /// Fills the three skill slot images from whichever preset is active: preset 0 uses slots 1 to
    /// 3, and any other preset value uses slots 4 to 6.
    /// </summary>
    public void RefleshSkillSlot()
    {
        string[] skillname = { "", "", "" };
        if ((int)AppData.nCurrentSkillPreset == 0)
        {
            skillname[0] = AppData.strSkillSlot1;
            skillname[1] = AppData.strSkillSlot2;
            skillname[2] = AppData.strSkillSlot3;
        }
        else
        {
            skillname[0] = AppData.strSkillSlot4;
            skillname[1] = AppData.strSkillSlot5;
            skillname[2] = AppData.strSkillSlot6;
        }

        List<Sprite> collection = new List<Sprite>(SkillStates.Instance.skillicons);
        // Each Find returns the first icon whose name contains the lowercased slot name at an
        // index above zero. When Find returns null, the slot shows the noneSelected sprite.
        Sprite spr1 = collection.Find((Sprite idx) => { return idx.name.IndexOf(skillname[0].ToString().ToLower()) > 0; });
        Sprite spr2 = collection.Find((Sprite idx) => { return idx.name.IndexOf(skillname[1].ToString().ToLower()) > 0; });
        Sprite spr3 = collection.Find((Sprite idx) => { return idx.name.IndexOf(skillname[2].ToString().ToLower()) > 0; });
        imgSlots[0].overrideSprite = spr1 != null ? spr1 : noneSelected;
        imgSlots[1].overrideSprite = spr2 != null ? spr2 : noneSelected;
        imgSlots[2].overrideSprite = spr3 != null ? spr3 : noneSelected;
    }

    /// <summary>
    /// Fires skill _idx of the active preset if its cooldown overlay allows it. Otherwise it plays
    /// the cooldown sound. Each preset has its own overlay child under the button's parent, "Cool"
    /// or "Cool (1)", so the two presets cool down independently.
    /// </summary>
    public void CoolDown(int _idx)
    {
        GameObject obj = null;
        if ((int)AppData.nCurrentSkillPreset == 0)
            obj = skillbuttons[_idx].transform.parent.transform.Find("Cool").gameObject;
        else
            obj = skillbuttons[_idx].transform.parent.transform.Find("Cool (1)").gameObject;

        // The low-MP dialog is shown whenever IsLackMp is true, whether or not the fire check
        // below passes.
        if (Player.GetComponent<PlayerCtrl>().IsLackMp(_idx, (int)AppData.nCurrentSkillPreset))
        {
            PlayerDialogPlay(LocalizedDiscription.GetDiscript("disc_SkillLackMp_Dialog"));
        }

        // The skill fires only when PlayerCtrl reports it as firable and the overlay's nState
        // equals 2. The overlay countdown starts before SkillFire, using that skill's fCoolTime
        // from Skills or Skills_slot2.
        if (Player.GetComponent<PlayerCtrl>().IsFirable(_idx, (int)AppData.nCurrentSkillPreset) && obj.GetComponent<SkillCooltime>().nState == 2)
        {
            float cool = 0;
            if ((int)AppData.nCurrentSkillPreset == 0)
                cool = Player.GetComponent<PlayerCtrl>().Skills[_idx].fCoolTime;
            else
                cool = Player.GetComponent<PlayerCtrl>().Skills_slot2[_idx].fCoolTime;
            obj.GetComponent<SkillCooltime>().CoolDown(cool);
            Player.GetComponent<PlayerCtrl>().SkillFire(_idx, (int)AppData.nCurrentSkillPreset);
        }
        else
            SoundManager.Instance.Play("sfx_stage_cooltime_01");
    }

    /// <summary>
    /// Toggles the active preset between 0 and 1, turns on the matching "Cool" or "Cool (1)"
    /// overlays and turns off the others, then refreshes the icons. The toggle is gated by its own
    /// 0.5-second swap cooldown, which must report nState 2.
    /// </summary>
    public void SwapSlot()
    {
        if (Slot_swap.GetComponent<SkillSwapCooltime>().nState == 2)
        {
            if ((int)AppData.nCurrentSkillPreset == 0)
            {
                AppData.nCurrentSkillPreset = 1;
                for (int i = 0; i < 3; ++i)
                {
                    GameObject obj = skillbuttons[i].transform.parent.transform.Find("Cool").gameObject;
                    GameObject obj2 = skillbuttons[i].transform.parent.transform.Find("Cool (1)").gameObject;
                    obj.GetComponent<SkillCooltime>().Off();
                    obj2.GetComponent<SkillCooltime>().On();
                }
            }
            else
            {
                AppData.nCurrentSkillPreset = 0;
                for (int i = 0; i < 3; ++i)
                {
                    GameObject obj = skillbuttons[i].transform.parent.transform.Find("Cool").gameObject;
                    GameObject obj2 = skillbuttons[i].transform.parent.transform.Find("Cool (1)").gameObject;
                    obj.GetComponent<SkillCooltime>().On();
                    obj2.GetComponent<SkillCooltime>().Off();
                }
            }
            RefleshSkillSlot();
            // The label is one-based: preset 0 shows "slot1" and preset 1 shows "slot2".
            Slot_swap.GetComponentInChildren<Text>().text = string.Format("slot{0}", (int)AppData.nCurrentSkillPreset + 1);
            Slot_swap.GetComponent<SkillSwapCooltime>().CoolDown(0.5f);
        }
    }

    /// <summary>
    /// Runs for as long as this component lives and is never stopped here.
    /// </summary>
    IEnumerator TotalTimerInStage()
    {
        fStagePlayTime = 0.0f;
        while (true)
        {
            yield return null;
            fStagePlayTime += Time.deltaTime;
            // The timer is shown as minutes and seconds. At 125.4 s, fMin is 2.09 and fSec is 5.4,
            // which print as "02:05".
            float fMin = fStagePlayTime / 60;
            float fSec = fStagePlayTime % 60;
            txtTotalTimer.text = string.Format("{0:00}:{1:00}", (int)fMin, (int)fSec);

            // Time is added only while the stored value is below 100, so the stat stops growing
            // after about 100 seconds of play in total.
            if (HiddenStatus.Instance.GetValue("stagein100sec") < 100)
                HiddenStatus.Instance.AddValue("stagein100sec", Time.deltaTime);
        }
    }

    /// <summary>
    /// Polls the player every frame to update the HUD and to detect the end of play. The loop
    /// breaks when the player dies (after calling Failed) or when the kill goal is met. After that,
    /// nothing refreshes the HUD until Revive starts this coroutine again.
    /// </summary>
    IEnumerator RefleshPlayerInfo()
    {
        while (true)
        {
            if (Player != null)
            {
                PlayerCtrl plCtrl = Player.GetComponent<PlayerCtrl>();
                PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
                // The bullet count is the remaining basic attacks: the maximum minus the current
                // count. With a maximum of 10 and 3 used, it shows "7/10" and the gauge is 0.7
                // full.
                int nBulletCount = AppData.nMaxBasicAttackCount - AppData.nCurrentBasicAttackCount;
                txtCoin.text = string.Format("{0}", AppData.nGoldInStage);
                txtRoon.text = string.Format("{0}", AppData.nLoonInStage);
                txtBullet.text = string.Format("{0}/{1}", nBulletCount, AppData.nMaxBasicAttackCount);
                imgBulletGage.fillAmount = (float)nBulletCount / (float)AppData.nMaxBasicAttackCount;
                Check_Reload.SetActive(plCtrl.IsReload_AllBullet());

                GameObject objHP = objHPGage.transform.Find("H").gameObject;
                Vector2 scl = objHP.transform.localScale;
                // The HP bar is the "H" child scaled on x by the HP ratio. For example, 30/100
                // gives 0.3, which also meets the low-HP threshold below.
                scl.x = (float)info.fHP / (float)info.fMaxHP;
                txtHP.text = string.Format("{0:N0}/{1:N0}", info.fHP, info.fMaxHP);
                objHP.transform.localScale = scl;
                // The heartbeat glow starts once per low-HP episode, and only while no trap glow
                // owns imgHit. Any running hit flash is stopped first, so the two do not fight
                // over the overlay.
                if (scl.x <= 0.3f && procEmergency == null)
                {
                    if (procDebuffGlow == null)
                    {
                        if (procHit != null)
                            StopCoroutine(procHit);
                        procEmergency = StartCoroutine(AreYouOk());
                    }
                }
                else if (scl.x <= 0.0f && procEmergency != null)
                    StopCoroutine(procEmergency);

                // Shows the first nMP children of the MP gauge and hides the rest, up to nMaxMP.
                // With nMP 2 and nMaxMP 5, children 0 and 1 are on and children 2 to 4 are off.
                for (int i = 0; i < (int)info.nMaxMP; ++i)
                {
                    if (i < info.nMP)
                        objMPGage.transform.GetChild(i).gameObject.SetActive(true);
                    else if (i >= info.nMP)
                        objMPGage.transform.GetChild(i).gameObject.SetActive(false);
                }

                // bClearProc makes the win or loss fire only once. ProcRevive clears it again.
                if (!AppData.bClearProc && info.fHP <= 0)
                {
                    AppData.bClearProc = true;
                    Failed();
                    SoundManager.Instance.Stop("sfx_character_heartbeat_01");
                    break;
                }
                else if (!AppData.bClearProc && Monsters.Count > 0 && info.nCurrentKillCount >= nWantKillCount)
                {
                    AppData.bClearProc = true;
                    SoundManager.Instance.Stop("sfx_character_heartbeat_01");
                    break;
                }
            }
            yield return null;
        }
    }

    public void PrintComboView()
    {
        if (ComboView != null)
        {
            ComboView.GetComponent<ComboView>().View();
        }
    }

    /// <summary>
    /// Applies the rewards and bookkeeping for a won stage, then shows the clear popup. Every step
    /// that reads nCurrentStageNum for the finished stage must come before the stage number is
    /// advanced further down.
    /// </summary>
    public void Clear()
    {
        CamReset();

        // The first-clear bonus is paid only while the stage is still ACTIVE. Because the state
        // becomes CLEARD on the same line, a replay gets no second bonus.
        if (AppData.GetStageState((int)AppData.nCurrentStageNum) == (int)SFM.STATE.ACTIVE)
        {
            AppData.SetStageStage((int)AppData.nCurrentStageNum, (int)SFM.STATE.CLEARD);
            AppData.nGoldInStage += FirstClearCoin[(int)AppData.nCurrentStageNum - 1]; //처음 클리어 보상
            if (AppData.nCurrentStageNum == 100)
                ArchiveDatas.dicArchiveParams["stage100clear"] += 1;
        }

        // Every tenth stage is treated as a boss stage here: it updates the boss kill counter, the
        // stage key, the full-HP counters and the per-round boss counter.
        if (AppData.nCurrentStageNum % 10 == 0)
        {
            ArchiveDatas.dicArchiveParams["bosskill"] += 1;

            // The key uses the display formula: clearing stage 10 sets "stage1-10", and stage 20
            // sets "stage2-10".
            int nRoundNum = ((int)AppData.nCurrentStageNum - 1) / 10 + 1;
            int nStageNum = ((int)AppData.nCurrentStageNum - 1) % 10 + 1;
            if (HiddenStatus.Instance.GetValue(string.Format("stage{0}-{1}", nRoundNum, nStageNum)) <= 0)
                HiddenStatus.Instance.AddValue(string.Format("stage{0}-{1}", nRoundNum, nStageNum), 10);

            // Only the first of the three full-HP counters still below its cap is incremented, so
            // they fill in order: hp100clear_1 to 1, then hp100clear_5 to 5, then hp100clear_10 to
            // 10.
            if (HiddenStatus.Instance.GetValue("hp100clear_1") < 1
                && Player.GetComponent<PlayerCtrl>().info.fHP >= Player.GetComponent<PlayerCtrl>().info.fMaxHP)
            {
                HiddenStatus.Instance.AddValue("hp100clear_1", 1);
            }
            else if (HiddenStatus.Instance.GetValue("hp100clear_5") < 5
                && Player.GetComponent<PlayerCtrl>().info.fHP >= Player.GetComponent<PlayerCtrl>().info.fMaxHP)
            {
                HiddenStatus.Instance.AddValue("hp100clear_5", 1);
            }
            else if (HiddenStatus.Instance.GetValue("hp100clear_10") < 10
                && Player.GetComponent<PlayerCtrl>().info.fHP >= Player.GetComponent<PlayerCtrl>().info.fMaxHP)
            {
                HiddenStatus.Instance.AddValue("hp100clear_10", 1);
            }

            if (HiddenStatus.Instance.GetValue(string.Format("boss5kill_{0}", nRoundNum)) < 5)
                HiddenStatus.Instance.AddValue(string.Format("boss5kill_{0}", nRoundNum), 1);
        }

        ArchiveDatas.dicArchiveParams["stageclear"] += 1;

        if (HiddenStatus.Instance.GetValue("hp1clear") < 1
            && Player.GetComponent<PlayerCtrl>().info.fHP <= 1)
        {
            HiddenStatus.Instance.AddValue("hp1clear", 1);
        }
        if ((int)AppData.nCurrentStageNum == 46 && bDontSkill && HiddenStatus.Instance.GetValue("noskill5-7clear") < 1)
            HiddenStatus.Instance.AddValue("noskill5-7clear", 1);
        if ((int)AppData.nCurrentStageNum == 90 && bDontCloth && HiddenStatus.Instance.GetValue("nocloth9-1clear") < 1)
            HiddenStatus.Instance.AddValue("nocloth9-1clear", 1);

        // A new best time is stored only when it is lower than the saved record. The popup is then
        // told to mark the record as new.
        if (AppData.GetStageClearRec((int)AppData.nCurrentStageNum) > fStagePlayTime)
        {
            AppData.SetStageClearRec((int)AppData.nCurrentStageNum, fStagePlayTime);
            ClearMsgPopup.instance.bNewRec = true;
        }

        CustomFlagUser.Instance.Counting(string.Format("play_stage{0}", AppData.nCurrentStageNum));

        if (AppData.nCurrentStageNum <= 10)
        {
            CustomFlagUser.Instance.Counting_FirstExp(string.Format("play_stage{0}", AppData.nCurrentStageNum));
            CustomFlagUser.Instance.Counting_Retention(string.Format("play_stage{0}", AppData.nCurrentStageNum));
        }
        else
        {
            CustomFlagUser.Instance.Counting_Retention(string.Format("play_stage{0}", AppData.nCurrentStageNum));
        }
        

        //체력은 반으로, 80퍼로
        int nCount = 1;
        int nCurrStarCount = AppData.GetStageStar((int)AppData.nCurrentStageNum);
        float fRate = ((float)Player.GetComponent<PlayerCtrl>().info.fHP / (float)Player.GetComponent<PlayerCtrl>().info.fMaxHP);
        if (0.5f <= fRate && fRate < 0.8f)
            nCount = 2;
        else if (fRate >= 0.8f)
            nCount = 3;
        // The popup shows this run's star count, while the saved value keeps the best of this run
        // and the previous record.
        ClearMsgPopup.instance.nCurrStars = nCount;
        nCount = Mathf.Max(nCount, nCurrStarCount);
        AppData.SetStageStar((int)AppData.nCurrentStageNum, nCount);

        // The current stage moves to the next one, capped at nMaxStageNum. The next stage is
        // unlocked (LOCKED becomes ACTIVE) if needed.
        AppData.nCurrentStageNum = Mathf.Min((int)AppData.nMaxStageNum, (int)AppData.nCurrentStageNum + 1);
        if (AppData.GetStageState((int)AppData.nCurrentStageNum) == (int)SFM.STATE.LOCKED)
            AppData.SetStageStage((int)AppData.nCurrentStageNum, (int)SFM.STATE.ACTIVE);
        // Stage gold is banked after the first-clear bonus has been added to it, so the bonus is
        // included in nCoin.
        AppData.nCoin += AppData.nGoldInStage;

        SoundManager.Instance.Play("sfx_stage_clear_01");
        // Refresh returns the status points just earned. They are added to the player's pool and
        // listed in the popup only when positive.
        int nPoint = HiddenStatus.Instance.Reflesh();
        if (nPoint > 0)
        {
            ClearMsgPopup.instance.nResultCodes[(int)ClearMsgPopup.RESULT_ID.STATE_POINT] = ItemData.nStatusPointID;
            ClearMsgPopup.instance.nResultCounts[(int)ClearMsgPopup.RESULT_ID.STATE_POINT] = nPoint;
            AppData.nStatusPoint += nPoint;
        }

        // Each hidden reward is mailed only when CheckHWIGState returns 0 for its key and the
        // player condition holds: no use of the full reload for hidden_1, or at least three falls
        // into the river for hidden_2.
        if (AppData.CheckHWIGState("hidden_1") == 0)
        {
            if (Player.GetComponent<PlayerCtrl>().bUseAllReload == false)
            {
                SoundManager.Instance.Play("sfx_hidden_reward_01");
                AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_HiddenReward_Title"), "1020 +1/");
                GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
            }
        }
        if (AppData.CheckHWIGState("hidden_2") == 0)
        {
            if (Player.GetComponent<PlayerCtrl>().nFallRiverCount >= 3)
            {
                AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_HiddenReward_Title"), "10 +1/");
                GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
            }
        }

        // Saves after every change to stage state, coin, stars and status points, and before the
        // popup is shown.
        AppData.Save();

        ClearMsgPopup.instance.nResultCodes[(int)ClearMsgPopup.RESULT_ID.COIN] = ItemData.nCoinID;
        ClearMsgPopup.instance.nResultCounts[(int)ClearMsgPopup.RESULT_ID.COIN] = AppData.nGoldInStage;
        ClearMsgPopup.instance.Show();
    }

    /// <summary>
    /// Handles death: it counts the failure, resets the camera, pays out any earned status points,
    /// and hands the player to the death animation. Any dialog fade is killed first.
    /// </summary>
    void Failed()
    {
        nDie++;
        CamReset();

        ArchiveDatas.dicArchiveParams["stagefailed"] += 1;

        SoundManager.Instance.Play("sfx_stage_fail_01");

        int nPoint = HiddenStatus.Instance.Reflesh();
        if (nPoint > 0)
        {
            ClearMsgPopup.instance.nResultCodes[(int)ClearMsgPopup.RESULT_ID.STATE_POINT] = ItemData.nStatusPointID;
            ClearMsgPopup.instance.nResultCounts[(int)ClearMsgPopup.RESULT_ID.STATE_POINT] = nPoint;
            AppData.nStatusPoint += nPoint;
        }
        dialogFadeTweener?.Kill();
        PlayerDieAnim.GetComponent<PlayerDieAnim>().Init(Player);
    }

    /// <summary>
    /// Recenters the camera on the player through CamCtrl, which adjusts the position through its
    /// ref argument, and restores the orthographic size to 5.
    /// </summary>
    void CamReset()
    {
        Vector3 camPos = Camera.main.transform.position;
        Camera.main.GetComponent<CamCtrl>().CamPosModulate(ref camPos, Player.transform.position);
        Camera.main.transform.position = camPos;
        Camera.main.orthographicSize = 5.0f;
    }

    public void Revive()
    {
        StartCoroutine(ProcRevive());
    }

    /// <summary>
    /// Pauses game time and shows a 3-2-1 style countdown through StageBuilder.
    /// WaitForSecondsRealtime is needed because timeScale is 0. Three rounds of 0.9 s shown plus
    /// 0.1 s hidden take about 3 real seconds.
    /// </summary>
    IEnumerator ProcRevive()
    {
        Time.timeScale = 0.0f;
        for (int i = 0; i < 3; ++i)
        {
            builder.GetComponent<StageBuilder>().ShowSec(i);
            yield return new WaitForSecondsRealtime(0.9f);
            builder.GetComponent<StageBuilder>().HideSec();
            yield return new WaitForSecondsRealtime(0.1f);
        }
        Time.timeScale = 1.0f;

        // The player returns at full HP. Clearing bClearProc lets RefleshPlayerInfo detect a new
        // win or loss, and the overlay effects are stopped before that loop restarts.
        Player.GetComponent<PlayerCtrl>().info.fHP = Player.GetComponent<PlayerCtrl>().info.fMaxHP;
        AppData.bClearProc = false;
        AppData.bPause = false;

        imgHit.GetComponent<UITweenColor>().enabled = false;
        if (procHit != null)
            StopCoroutine(procHit);
        if (procEmergency != null)
            StopEmergency();

        StartCoroutine(RefleshPlayerInfo());
    }

    /// <summary>
    /// The blink always uses the "Cool" overlay of button 3, with the player's fBlinkCooltime. It
    /// fires with preset 0, although the firable check passes the active preset.
    /// </summary>
    public void OnBlinkCoolTimer()
    {
        GameObject obj = null;
        obj = skillbuttons[3].transform.parent.transform.Find("Cool").gameObject;

        if (Player.GetComponent<PlayerCtrl>().IsFirable(3, (int)AppData.nCurrentSkillPreset) && obj.GetComponent<SkillCooltime>().nState == 2)
        {
            float cool = 0;
            cool = Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime;
            obj.GetComponent<SkillCooltime>().CoolDown(cool);
            Player.GetComponent<PlayerCtrl>().SkillFire(3, 0);
        }
        else
            SoundManager.Instance.Play("sfx_stage_cooltime_01");
    }

    /// <summary>
    /// Places the speech bubble 25 units above the player's screen position, inside the bubble's
    /// parent rect. If that conversion fails, the bubble keeps its previous position.
    /// </summary>
    public void PlayerDialogPlay(string dialog)
    {
        Camera cam = Camera.main;
        Vector2 worldpos = Player.transform.position;
        PlayerDialog.SetActive(true);
        PlayerDialog.GetComponentInChildren<Text>().text = dialog;
        Vector3 sc = cam.WorldToScreenPoint(worldpos);
        Vector2 pos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(PlayerDialog.transform.parent.gameObject.GetComponent<RectTransform>(), sc, cam, out pos))
        {
            PlayerDialog.GetComponent<RectTransform>().anchoredPosition = pos + new Vector2(0, 25f);
        }

        // fade in out
        dialogFadeTweener?.Kill();
        CanvasGroup cg = PlayerDialog.GetComponent<CanvasGroup>();
        cg.alpha = 1;
        dialogFadeTweener = cg.DOFade(0, 1.5f).OnComplete(() => PlayerDialog.SetActive(false));
    }

    /// <summary>
    /// A hit flash starts only when imgHit's tween is idle and no low-HP glow is running, so the
    /// heartbeat glow is never cut short by hits.
    /// </summary>
    public void OnHitUIAnim()
    {
        if (!imgHit.GetComponent<UITweenColor>().enabled && procEmergency == null)
        {
            procHit = StartCoroutine(HitUIProc());
        }
    }

    public void OnMobDieUIAnim()
    {
        if (!imgDie.GetComponent<UITweenColor>().enabled)
        {
            procDie = StartCoroutine(MobDieUIProc());
        }
    }

    /// <summary>
    /// A 0.1-second white flash from half alpha to clear. Afterwards it forces the image to fully
    /// transparent and clears procDie.
    /// </summary>
    IEnumerator MobDieUIProc()
    {
        UITweenColor col = imgDie.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = new Color(1, 1, 1, 0.5f);
        col.endColor = new Color(1, 1, 1, 0);
        col.Restart();
        yield return new WaitForSeconds(col.duration);
        col.enabled = false;
        Color color = new Color(1, 1, 1, 0);
        imgDie.color = color;
        procDie = null;
    }

    /// <summary>
    /// The red fade runs for 0.1 s, but the coroutine waits twice that long before it turns the
    /// tween off and blanks the overlay.
    /// </summary>
    IEnumerator HitUIProc()
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();
        yield return new WaitForSeconds(col.duration * 2);
        col.enabled = false;
        Color color = new Color(1, 0, 0, 0);
        imgHit.color = color;
        procHit = null;
    }

    /// <summary>
    /// The low-HP glow: a looping heartbeat and a 1-second red pulse that last until the HP ratio
    /// rises above 0.3. At exactly 0.3 the loop continues.
    /// </summary>
    IEnumerator AreYouOk()
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 1f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();
        SoundManager.Instance.Loop("sfx_character_heartbeat_01", true);
        SoundManager.Instance.Play("sfx_character_heartbeat_01");
        do
        {
            yield return null;
        }
        while (!((float)Player.GetComponent<PlayerCtrl>().info.fHP / (float)Player.GetComponent<PlayerCtrl>().info.fMaxHP > 0.3f));
        SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
        SoundManager.Instance.Stop("sfx_character_heartbeat_01");
        col.enabled = false;
        Color color = new Color(1, 0, 0, 0);
        imgHit.color = color;
        procEmergency = null;
    }

    /// <summary>
    /// Stops the heartbeat glow early and silences its sound. The overlay is left for the caller,
    /// which then starts a trap glow or resets imgHit.
    /// </summary>
    private void StopEmergency()
    {
        StopCoroutine(procEmergency);
        procEmergency = null;
        SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
        SoundManager.Instance.Stop("sfx_character_heartbeat_01");
    }

    /// <summary>
    /// Glows red for _during seconds, or, when _during is -1, until _func returns true. The -1
    /// value selects the predicate form.
    /// </summary>
    IEnumerator YouInTrap(float _during, System.Func<bool> _func)
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 1f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();
        if (_during != -1.0f)
            yield return new WaitForSeconds(_during);
        else
            yield return new WaitUntil(_func);
        col.enabled = false;
        Color color = new Color(1, 0, 0, 0);
        imgHit.color = color;
        procDebuffGlow = null;
    }

    /// <summary>
    /// Turns off the shared red overlay and makes it transparent, then stops the trap glow if one
    /// is running.
    /// </summary>
    public void StopDebuffGlow()
    {
        imgHit.GetComponent<UITweenColor>().enabled = false;
        Color color = new Color(1, 0, 0, 0);
        imgHit.color = color;
        if (procDebuffGlow != null)
        {
            StopCoroutine(procDebuffGlow);
            procDebuffGlow = null;
        }
    }

    public void WarringGlow(float _timer)
    {
        StartCoroutine(WarringGlowProc(_timer));
    }

    /// <summary>
    /// Triples the tween duration for a slower pulse and restores the previous duration afterwards.
    /// If another glow changes duration meanwhile, that change is overwritten.
    /// </summary>
    IEnumerator WarringGlowProc(float _timer)
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        float orid = col.duration;
        col.enabled = true;
        col.duration = orid * 3;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();
        yield return new WaitForSeconds(_timer);
        col.enabled = false;
        col.duration = orid;
        Color color = new Color(1, 0, 0, 0);
        imgHit.color = color;
    }

    [Header("Mini Map")]
    public GameObject minimap_s;
    public Button btnMini;
    /// <summary>
    /// Flips the persisted minimap flag and reapplies the layout.
    /// </summary>
    public void OnBtnMiniMap()
    {
        AppData.bMinimap = !AppData.bMinimap;
        RefleshMinimap();
    }

    /// <summary>
    /// Slides the minimap between two x positions and moves its toggle button to match. The arrow
    /// is rotated 180 degrees in the collapsed state.
    /// </summary>
    public void RefleshMinimap()
    {
        GameObject objArr = minimap_s.transform.Find("Cover").Find("arr").gameObject;
        if (AppData.bMinimap)
        {
            minimap_s.transform.localPosition = new Vector3(-7.22f, 2.46f, 100);
            objArr.transform.rotation = Quaternion.Euler(0, 0, 0);
            btnMini.GetComponent<RectTransform>().anchoredPosition = new Vector2(217.7f, 174.7001f);
        }
        else
        {
            minimap_s.transform.localPosition = new Vector3(-9.83f, 2.46f, 100);
            objArr.transform.rotation = Quaternion.Euler(0, 0, 180);
            btnMini.GetComponent<RectTransform>().anchoredPosition = new Vector2(32.3f, 174.7001f);
        }

    }

    [Header("AutoMode")]
    public GameObject builder;
    public Image[] imgSlots;
    public Image imgHit;
    public Image imgDie;
    public Image imgBulletGage;
    public Button[] skillbuttons;
    public GameObject Slot_swap;
    public GameObject Check_Reload;
    public GameObject PlayerDialog;
    public GameObject ComboView;
    public GameObject PlayerDieAnim;

    public GameObject CautionPopup;
    public Sprite[] sprAutoButtonOnOff;
    public Sprite[] sprAutoFontOnOff;
    public Image imgButton;
    public Image imgFont;
    public UIColorAction actAutoFontCol;
    /// <summary>
    /// Starts or stops auto play before flipping the flag, so the call matches the old state. The
    /// new value is saved for Start to restore in the next stage.
    /// </summary>
    public void OnOffAutoMode()
    {
        if (AppData.bAutoMode)
            Player.GetComponent<PlayerCtrl>().StopAutoStage();
        else
            Player.GetComponent<PlayerCtrl>().StartAutoStage();
        AppData.bAutoMode = !AppData.bAutoMode;
        ObscuredPrefs.SetBool("bAutoMode", AppData.bAutoMode);
        RefleshAutoMode();
        if (AppData.bMoveVPad)
            VPad.SetActive(false);
    }

    /// <summary>
    /// The sprite arrays use index 0 for on and index 1 for off. The font image is resized to the
    /// chosen sprite, and the font color animation runs only while auto mode is on.
    /// </summary>
    public void RefleshAutoMode()
    {
        if (!AppData.bAutoMode)
        {
            imgButton.overrideSprite = sprAutoButtonOnOff[1];
            imgFont.overrideSprite = sprAutoFontOnOff[1];
            imgFont.gameObject.GetComponent<RectTransform>().sizeDelta = sprAutoFontOnOff[1].textureRect.size;
            actAutoFontCol.Stop();
            actAutoFontCol.gameObject.SetActive(false);
        }
        else
        {
            imgButton.overrideSprite = sprAutoButtonOnOff[0];
            imgFont.overrideSprite = sprAutoFontOnOff[0];
            imgFont.gameObject.GetComponent<RectTransform>().sizeDelta = sprAutoFontOnOff[0].textureRect.size;
            actAutoFontCol.gameObject.SetActive(true);
            actAutoFontCol.Play(true);
        }
    }

    [Header("MiniMap")]
    public GameObject VPad;
    /// <summary>
    /// Each minimap marker is a prefab instantiated under minimap_s, whose tracker follows the
    /// given object on that board. Player, mob and boss differ only in the prefab they load.
    /// </summary>
    public void AddMiniPlayer(GameObject _player)
    {
        GameObject goMap = minimap_s;
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Minimap/MiniPlayer_S"), goMap.transform);
        go.GetComponent<MiniMapTracker_S>().Target = _player;
        //참조할 아이콘의 목표
        go.GetComponent<MiniMapTracker_S>().Board = goMap;
    }

    public void AddMiniMob(GameObject _mob)
    {
        GameObject goMap = minimap_s;
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Minimap/MiniMob_S"), goMap.transform);
        go.GetComponent<MiniMapTracker_S>().Target = _mob;
        //참조할 아이콘의 목표
        go.GetComponent<MiniMapTracker_S>().Board = goMap;
    }

    public void AddMiniBoss(GameObject _boss)
    {
        GameObject goMap = minimap_s;
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Minimap/MiniBoss_S"), goMap.transform);
        go.GetComponent<MiniMapTracker_S>().Target = _boss;
        //참조할 아이콘의 목표
        go.GetComponent<MiniMapTracker_S>().Board = goMap;
    }

    /*플레이어 상태텍스트*/
    public GameObject HWIGState;
    /// <summary>
    /// Shows the given text in the state label and plays its color animation.
    /// </summary>
    public void PrintHidden(string _text)
    {
        HWIGState.SetActive(true);
        HWIGState.GetComponent<Text>().text = _text;
        HWIGState.GetComponent<UITextColorAction>().Play(true);
    }

    /*디버프 표시바*/
    public Sprite[] sprDeBuffIcon;
    public GameObject Debuff;
    /// <summary>
    /// The running debuff countdown or wait. Each CautionDebuff method stops it first, so only one
    /// debuff display is active at a time.
    /// </summary>
    Coroutine procDebuff;
    public GameObject Player;
    public GameObject objHPGage;
    public GameObject objMPGage;
    public GameObject clearfail;
    Coroutine procHit;
    Coroutine procDie;
    /// <summary>
    /// These two handles track the owners of the red overlay. While procEmergency is set, hit
    /// flashes are skipped. While procDebuffGlow is set, the low-HP glow cannot start.
    /// </summary>
    Coroutine procEmergency;
    Coroutine procDebuffGlow;
    Tweener dialogFadeTweener;

    /// <summary>
    /// Each CautionDebuff method follows the same pattern: clear any previous debuff, show the
    /// panel with icon N of sprDeBuffIcon and its localized text, then start its coroutine. The
    /// durations are 1 s here, 3 s for reverse, 5 s for skill lock, and until the player flag
    /// clears for slow and burn.
    /// </summary>
    public void CautionDebuff_wep()
    {
        StopCautionDebuff();
        Debuff.SetActive(true);
        Image img = Debuff.GetComponentInChildren<Image>();
        Text txt = Debuff.GetComponentInChildren<Text>();
        img.overrideSprite = sprDeBuffIcon[0];
        txt.text = string.Format(LocalizedDiscription.GetDiscript("disc_Trap_Slow"));
        procDebuff = StartCoroutine(ProcCautionDebuff_wep(txt, 1.0f));
    }

    public void CautionDebuff_slow()
    {
        StopCautionDebuff();
        Debuff.SetActive(true);
        Image img = Debuff.GetComponentInChildren<Image>();
        Text txt = Debuff.GetComponentInChildren<Text>();
        img.overrideSprite = sprDeBuffIcon[1];
        txt.text = string.Format(LocalizedDiscription.GetDiscript("disc_Trap_River"));
        procDebuff = StartCoroutine(ProcCautionDebuff_slow());
    }
    public void CautionDebuff_reverse()
    {
        StopCautionDebuff();
        Debuff.SetActive(true);
        Image img = Debuff.GetComponentInChildren<Image>();
        Text txt = Debuff.GetComponentInChildren<Text>();
        img.overrideSprite = sprDeBuffIcon[2];
        txt.text = string.Format(LocalizedDiscription.GetDiscript("disc_Trap_Reverse"));
        procDebuff = StartCoroutine(ProcCautionDebuff_reverse(txt, 3.0f));
    }

    public void CautionDebuff_lockskill()
    {
        StopCautionDebuff();
        Debuff.SetActive(true);
        Image img = Debuff.GetComponentInChildren<Image>();
        Text txt = Debuff.GetComponentInChildren<Text>();
        img.overrideSprite = sprDeBuffIcon[3];
        txt.text = string.Format(LocalizedDiscription.GetDiscript("disc_Trap_LockSkill"));
        procDebuff = StartCoroutine(ProcCautionDebuff_lockskill(txt, 5.0f));
    }

    public void CautionDebuff_burn()
    {
        StopCautionDebuff();
        Debuff.SetActive(true);
        Image img = Debuff.GetComponentInChildren<Image>();
        Text txt = Debuff.GetComponentInChildren<Text>();
        img.overrideSprite = sprDeBuffIcon[4];
        txt.text = string.Format(LocalizedDiscription.GetDiscript("disc_Trap_Lava"));
        procDebuff = StartCoroutine(ProcCautionDebuff_flame());
    }

    /// <summary>
    /// Must run before a new debuff starts: it stops the countdown and its glow and hides the
    /// panel.
    /// </summary>
    public void StopCautionDebuff()
    {
        if (procDebuff != null)
            StopCoroutine(procDebuff);
        StopDebuffGlow();
        procDebuff = null;
        Debuff.SetActive(false);
    }

    /// <summary>
    /// The timed debuffs silence the low-HP glow first so the trap glow owns imgHit. The label then
    /// counts down once per frame. The remaining time is printed with the "00" format, so 2.6 s
    /// left shows as "03".
    /// </summary>
    IEnumerator ProcCautionDebuff_wep(Text _txt, float _during)
    {
        float timer = 0.0f;
        float mtimer = _during;

        if (procEmergency != null)
            StopEmergency();
        procDebuffGlow = StartCoroutine(YouInTrap(_during, null));
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            _txt.text = string.Format("{0} {1:00}{2}.", LocalizedDiscription.GetDiscript("disc_Trap_Slow"), mtimer - timer, LocalizedDiscription.GetDiscript("disc_Timer_Second"));
        }
        StopDebuffGlow();
        Debuff.SetActive(false);
        procDebuff = null;
    }

    IEnumerator ProcCautionDebuff_reverse(Text _txt, float _during)
    {
        float timer = 0.0f;
        float mtimer = _during;

        if (procEmergency != null)
            StopEmergency();
        procDebuffGlow = StartCoroutine(YouInTrap(_during, null));
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            _txt.text = string.Format("{0} {1:00}{2}.", LocalizedDiscription.GetDiscript("disc_Trap_Reverse"), mtimer - timer, LocalizedDiscription.GetDiscript("disc_Timer_Second"));
        }

        StopDebuffGlow();
        Debuff.SetActive(false);
        procDebuff = null;
    }

    IEnumerator ProcCautionDebuff_lockskill(Text _txt, float _during)
    {
        float timer = 0.0f;
        float mtimer = _during;

        if (procEmergency != null)
            StopEmergency();
        procDebuffGlow = StartCoroutine(YouInTrap(_during, null));
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            _txt.text = string.Format("{0} {1:00}{2}.", LocalizedDiscription.GetDiscript("disc_Trap_LockSkill"), mtimer - timer, LocalizedDiscription.GetDiscript("disc_Timer_Second"));
        }
        StopDebuffGlow();
        Debuff.SetActive(false);
        procDebuff = null;
    }

    /// <summary>
    /// Untimed debuff: it waits on the same predicate as its glow, so the panel and glow end on the
    /// frame when the player's bSlow flag clears.
    /// </summary>
    IEnumerator ProcCautionDebuff_slow()
    {
        if (procEmergency != null)
            StopEmergency();
        System.Func<bool> func = () => { return !(Player.GetComponent<PlayerCtrl>().info.bSlow); };
        procDebuffGlow = StartCoroutine(YouInTrap(-1.0f, func));
        yield return new WaitUntil(func);

        StopDebuffGlow();
        Debuff.SetActive(false);
        procDebuff = null;
    }

    /// <summary>
    /// Same as the slow debuff, but it waits for bInLava to clear.
    /// </summary>
    IEnumerator ProcCautionDebuff_flame()
    {
        if (procEmergency != null)
            StopEmergency();
        System.Func<bool> func = () => { return !(Player.GetComponent<PlayerCtrl>().info.bInLava); };
        procDebuffGlow = StartCoroutine(YouInTrap(-1.0f, func));
        yield return new WaitUntil(func);

        StopDebuffGlow();
        Debuff.SetActive(false);
        procDebuff = null;
    }

    /// <summary>
    /// When the app is paused, the pause popup is shown only if none of the clear, fail or pause
    /// popups is already showing.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (!ClearMsgPopup.instance.bEnable
                && !FailMsgPopup.instance.bEnable
                && !PausePopup.instance.bEnable)
            {
                PausePopup.instance.Show();
            }
        }
    }

    /// <summary>
    /// Records the quit time and saves app data on exit.
    /// </summary>
    private void OnApplicationQuit()
    {
        AppData.SaveLastedTime(GameTime.Now);
        AppData.OnlySave();
    }
}
