/*
 * Runs one timed day-dungeon round in either gold mode or loon mode, chosen by AppData.eMainMode.
 * Start creates the player and background, then InitAfterPlayerCreate wires the skill buttons and
 * starts a per-frame HUD loop and a three-second countdown. The countdown spawns the mode's
 * monsters and walls from pools, has them initialised after 1.5 seconds, and then starts the round
 * timer. The round ends through Result: with 1 when the timer runs out while HP is above zero, or
 * with 0 from the HUD loop when HP reaches zero, guarded by AppData.bClearProc. Result credits
 * coins or loons to AppData, feeds HiddenStatus and ArchiveDatas counters, and shows the clear or
 * fail popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Most round state lives in static AppData; instance fields hold scene references, pools and the
/// coroutine handles used to keep screen effects from overlapping.
/// </summary>
public class DayDungeonSceneCtrl : MonoBehaviour
{
    /// <summary>
    /// Overwritten by the spawn coroutines: set to the number of wave-0 positions in gold mode, and
    /// to 1 in loon mode.
    /// </summary>
    public int nMaxMonsterCount = 20;
    /// <summary>
    /// The HUD and ResultGoldMode pay 100 coins per kill, so 7 kills show and award 700.
    /// </summary>
    public int nGoldKillCount = 0;

    /// <summary>
    /// Counted down by DungeonTimer once the countdown ends; here only this value drives the round
    /// length.
    /// </summary>
    public float fCurrentTimer = 60.0f;
    public float fMaxTimer = 60.0f;
	/// <summary>
	/// Set from the golem's fYourDmg at result time and used to pick the loon reward tier.
	/// </summary>
	public float fLoonDMCheck = 0;

    public Text txtCoin;
    public Text txtHP;
	public Text txtRoon;
    public Text txtTimer;
	public Text txtTotalDMG;
	public Text txtCurrDMG;
    public Text txtBullet;

    public GameObject objHPGage;
    public GameObject objMPGage;

    public Sprite noneSelected;
    public Sprite[] sprCnt;

    public Image imgHit;
    public Image imgDie;
    public Image imgCnt;

    public Sprite[] sprBG;
    public GameObject PlayerDialog;
    public GameObject Player;

    public GameObject CautionPopup;

    public Image[] imgSlots;
    public Image imgBulletGage;

    /// <summary>
    /// Indices 0–2 are preset skills and index 3 is blink; each button's parent holds the "Cool"
    /// and "Cool (1)" overlay children.
    /// </summary>
    public Button[] skillbuttons;
    public GameObject Slot_swap;
    public GameObject Check_Reload;

    /// <summary>
    /// Gold mode sizes Coins to the monster count; loon mode uses Statics for ground pieces instead
    /// of gold walls.
    /// </summary>
    public ObjectPool Monsters = new ObjectPool();
    public ObjectPool Coins = new ObjectPool();
    public ObjectPool Statics = new ObjectPool();

    public GameObject ComboView;

    /// <summary>
    /// RefleshPlayerInfo uses these to stop a hit flash and to tell whether the low-HP warning is
    /// running; each coroutine nulls its handle when it finishes.
    /// </summary>
    private Coroutine procHit = null;
    private Coroutine procDie = null;
    private Coroutine procEmergency = null;

    /// <summary>
    /// Kept so a new dialog can kill the previous fade before that fade hides the bubble.
    /// </summary>
    private Tweener dialogFadeTweener;

    /// <summary>
    /// Read in ResultGoldMode by the no-skill hidden-status check.
    /// </summary>
    public bool bDontSkill = true;

    void Start()
    {
        // 사운드 출력
        SoundManager.Instance.Stop("bgm_lobi_01");
        SoundManager.Instance.Stop("bgm_stage_choice_01");
        SoundManager.Instance.Play("bgm_stage_01");

        CautionPopup.SetActive(false);

        // Per-round totals are cleared before any spawn or kill can add to them.
        AppData.nGoldInStage = 0;
		AppData.nLoonInStage = 0;
	    
        AppData.nComboInStage = -1;
        AppData.prevHitTime = DateTime.MinValue;
        AppData.currHitTime = GameTime.Now;

        nGoldKillCount = 0;

        //# Player 생성
        Player = AppData.CreatePlayer((string)AppData.GetItemData(AppData.nCloth).strName, false);
        Player.GetComponent<PlayerCtrl>().bAuto = false;
        Player.GetComponent<PlayerCtrl>().Init();
        Player.transform.position = new Vector3(0, 0, 0);
		if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon) {
			ArchiveDatas.dicArchiveParams ["enterloon"] ++;
		}

        //# BG
        GameObject objBG = GameObject.Find("BG");

        // sprBG[0] is used for gold and sprBG[1] for loon; any other mode leaves the BG sprite as
        // it is.
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
        {
			CustomFlagUser.Instance.Counting ("play_goblin");
			CustomFlagUser.Instance.Counting_Retention ("play_goblin");
            objBG.GetComponent<SpriteRenderer>().sprite = sprBG[0];
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {
			CustomFlagUser.Instance.Counting ("play_golem");
			CustomFlagUser.Instance.Counting_Retention ("play_golem");
            objBG.GetComponent<SpriteRenderer>().sprite = sprBG[1];
        }

        // Runs last because the HUD loop and the button handlers it sets up read Player.
        InitAfterPlayerCreate();
    }

    #region Stage Methods

    public void InitAfterPlayerCreate()
    {
        // The HUD loop runs every frame until the player dies.
        StartCoroutine(RefleshPlayerInfo());

        GameObject.Find("LoadEffect").GetComponent<ToMainLoadingEffect>().Fire();
        
        RefleshSkillSlot();
        // Buttons 0–2 pass their slot index to CoolDown and button 3 goes to blink; listeners are
        // added again on each call.
        skillbuttons[0].onClick.AddListener(delegate { CoolDown(0); });
        skillbuttons[1].onClick.AddListener(delegate { CoolDown(1); });
        skillbuttons[2].onClick.AddListener(delegate { CoolDown(2); });
        skillbuttons[3].onClick.AddListener(delegate { OnBlinkCoolTimer(); });

        // The countdown spawns monsters and then starts the round timer.
        StartCoroutine(CountDown());
    }

    public void RefleshSkillSlot()
    {
        // Preset 0 reads slots 1–3 and preset 1 reads slots 4–6.
        string[] skillname = { "", "", "" };
        if (AppData.nCurrentSkillPreset == 0)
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

        var sprs = new List<Sprite>(SkillStates.Instance.skillicons);

        // A sprite matches when the lowercase skill name occurs after its name's first character;
        // an empty slot name gives IndexOf 0, fails the > 0 test, and falls back to noneSelected.
        Sprite slot1 = sprs.Find(idx => idx.name.IndexOf(skillname[0].ToString().ToLower()) > 0);
        Sprite slot2 = sprs.Find(idx => idx.name.IndexOf(skillname[1].ToString().ToLower()) > 0);
        Sprite slot3 = sprs.Find(idx => idx.name.IndexOf(skillname[2].ToString().ToLower()) > 0);

        imgSlots[0].overrideSprite = slot1 != null ? slot1 : noneSelected;
        imgSlots[1].overrideSprite = slot2 != null ? slot2 : noneSelected;
        imgSlots[2].overrideSprite = slot3 != null ? slot3 : noneSelected;
    }

    public void CoolDown(int _idx)
    {
        GameObject Cool = null;

        // Each preset has its own cooldown overlay under the button's parent, so the two presets
        // keep separate cooldowns.
        if (AppData.nCurrentSkillPreset == 0)
        {
            Cool = skillbuttons[_idx].transform.parent.transform.Find("Cool").gameObject;
        }
        else
        {
            Cool = skillbuttons[_idx].transform.parent.transform.Find("Cool (1)").gameObject;
        }

        // Low MP only shows a dialog; whether the skill fires is still decided by IsFirable below.
        if (Player.GetComponent<PlayerCtrl>().IsLackMp(_idx, AppData.nCurrentSkillPreset))
        {
            PlayerDialogPlay(LocalizedDiscription.GetDiscript("disc_SkillLackMp_Dialog"));
        }

        // Fires only when the player reports the skill usable and the overlay's nState is 2;
        // otherwise the cooldown sound plays.
        if (Player.GetComponent<PlayerCtrl>().IsFirable(_idx, AppData.nCurrentSkillPreset)  &&  Cool.GetComponent<SkillCooltime>().nState == 2)
        {
            float nCooltime = 0;
            // The cooldown comes from Skills or Skills_slot2 for the active preset, and the
            // overlay starts counting before SkillFire runs.
            if (AppData.nCurrentSkillPreset == 0)
            {
                nCooltime = Player.GetComponent<PlayerCtrl>().Skills[_idx].fCoolTime;
            }
            else
            {
                nCooltime = Player.GetComponent<PlayerCtrl>().Skills_slot2[_idx].fCoolTime;
            }

            Cool.GetComponent<SkillCooltime>().CoolDown(nCooltime);
            Player.GetComponent<PlayerCtrl>().SkillFire(_idx, AppData.nCurrentSkillPreset);
        }
        else
        {
            SoundManager.Instance.Play("sfx_stage_cooltime_01");
        }
    }

    public void PlayerDialogPlay(string dialog)
    {
        Camera cam = Camera.main;

        Vector2 vPlayerPos = Player.transform.position;

        PlayerDialog.SetActive(true);
        PlayerDialog.GetComponentInChildren<Text>().text = dialog;

        // The player's world position is converted to screen pixels and then into the dialog
        // parent's local space, so it can be used as anchoredPosition; the 25-unit offset puts the
        // bubble above the player.
        Vector2 ViewportPosition = cam.WorldToScreenPoint(vPlayerPos);
        Vector2 WorldObject_ScreenPosition = new Vector2();
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(PlayerDialog.transform.parent.gameObject.GetComponent<RectTransform>(), ViewportPosition, cam, out WorldObject_ScreenPosition))
        {
            //now you can set the position of the ui element
            PlayerDialog.GetComponent<RectTransform>().anchoredPosition = WorldObject_ScreenPosition + new Vector2(0, 25);
        }

        // Killing the running fade keeps its OnComplete from hiding this new dialog early.
        if (dialogFadeTweener != null) dialogFadeTweener.Kill();

        var canvasGroup = PlayerDialog.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1.0f;

        // Fades from full alpha to 0 over 1.5 seconds, then deactivates the bubble.
        dialogFadeTweener = canvasGroup
                        .DOFade(0, 1.5f)
                        .OnComplete(() => { PlayerDialog.SetActive(false); });
    }

    public void SwapSlot()
    {
        // Presets swap only when the swap overlay's nState is 2, and the 0.5-second cooldown below
        // limits how often they can flip.
        if (Slot_swap.GetComponent<SkillSwapCooltime>().nState == 2)
        {
            if (AppData.nCurrentSkillPreset == 0)
            {
                AppData.nCurrentSkillPreset = 1;

                // The new preset's overlays are turned on and the old ones off, so each preset
                // shows its own cooldowns.
                for (int k = 0; k < 3; k++)
                {
                    GameObject Cool = skillbuttons[k].transform.parent.transform.Find("Cool").gameObject;
                    GameObject Cool1 = skillbuttons[k].transform.parent.transform.Find("Cool (1)").gameObject;
                    Cool.GetComponent<SkillCooltime>().Off();
                    Cool1.GetComponent<SkillCooltime>().On();
                }
            }
            else
            {
                AppData.nCurrentSkillPreset = 0;

                for (int k = 0; k < 3; k++)
                {
                    GameObject Cool = skillbuttons[k].transform.parent.transform.Find("Cool").gameObject;
                    GameObject Cool1 = skillbuttons[k].transform.parent.transform.Find("Cool (1)").gameObject;
                    Cool.GetComponent<SkillCooltime>().On();
                    Cool1.GetComponent<SkillCooltime>().Off();
                }
            }

            RefleshSkillSlot();

            // The label is 1-based, so preset 1 reads "slot2".
            Slot_swap.GetComponentInChildren<Text>().text = string.Format("slot{0}", AppData.nCurrentSkillPreset + 1);
            Slot_swap.GetComponent<SkillSwapCooltime>().CoolDown(0.5f);
        }
    }
	 
    IEnumerator RefleshPlayerInfo()
    {
        // Loops once per frame; it ends only through the break after a death result.
        while (true)
        {
            if (Player != null)
            {
                PlayerCtrl playerctrl = Player.GetComponent<PlayerCtrl>();
                PlayerCtrl.PlayerInfo pinfo = Player.GetComponent<PlayerCtrl>().info;
                
                if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
                {
                    txtCoin.gameObject.SetActive(true);
                    txtRoon.gameObject.SetActive(false);
					txtTotalDMG.gameObject.SetActive (false);
					txtCurrDMG.gameObject.SetActive (false);

					txtCoin.text = string.Format ("{0}", ( nGoldKillCount * 100));
                }
				else if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon) 
				{
					txtCoin.gameObject.SetActive(false);
					txtRoon.gameObject.SetActive(true);
					txtTotalDMG.gameObject.SetActive (false);
					txtCurrDMG.gameObject.SetActive (false);
					txtRoon.text = string.Format ("{0}", AppData.nLoonInStage);

					// The golem is looked up by the Enemy tag every frame; if none is found, or it
					// has no LoonGolemCtrl, current damage shows 0.
					var obj_loon = GameObject.FindGameObjectWithTag ("Enemy");
					float cur_dmg = 0;
					if (obj_loon && obj_loon.GetComponent<LoonGolemCtrl> ()) {
						cur_dmg = (float)obj_loon.GetComponent<LoonGolemCtrl> ().fYourDmg;
					}
					// {1:0} rounds to whole numbers, so 512.6 shows as 513.
					txtTotalDMG.text = string.Format ("{0} : {1:0}", LocalizedDiscription.GetDiscript("disc_AccDamage"), AppData.fDamageToLoonGolem);
					txtCurrDMG.text = string.Format("{0} : {1:0}", LocalizedDiscription.GetDiscript("disc_CurrDamage"), cur_dmg);
                }

                // Remaining shots are the maximum minus those used: with a maximum of 30 and 12
                // used, the text reads 18/30 and the gauge fills to 0.6.
                int nCurrentBullet = AppData.nMaxBasicAttackCount - AppData.nCurrentBasicAttackCount;
                txtBullet.text = string.Format("{0}/{1}", nCurrentBullet, AppData.nMaxBasicAttackCount);
				imgBulletGage.fillAmount = (float)(nCurrentBullet) / (float) AppData.nMaxBasicAttackCount;

				Check_Reload.SetActive (playerctrl.IsReload_AllBullet ());

                // HP is drawn by scaling child H on x, so 250 of 1000 HP gives a scale of 0.25.
                GameObject HPBarH = objHPGage.transform.Find("H").gameObject;
                Vector2 vBarScale = HPBarH.transform.localScale;
                vBarScale.x = (float)pinfo.fHP / (float)pinfo.fMaxHP;
                txtHP.text = string.Format("{0:N0}/{1:N0}", pinfo.fHP, pinfo.fMaxHP);
                HPBarH.transform.localScale = vBarScale;

                // At or below 30% the low-HP warning starts once; any running hit flash is stopped
                // first so its cleanup cannot switch off the shared imgHit tween during the
                // warning.
                if (vBarScale.x <= 0.3f  &&  procEmergency == null)
                {
                    if (procHit != null)
                        StopCoroutine(procHit);
                    procEmergency = StartCoroutine(AreYouOk());
                }
                else if (vBarScale.x <= 0.0f  &&  procEmergency != null)
                {
                    StopCoroutine(procEmergency);
                    SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
                    SoundManager.Instance.Stop("sfx_character_heartbeat_01");
                    imgHit.GetComponent<UITweenColor>().enabled = false;
                    imgHit.color = new Color(1, 0, 0, 0);
                }

                // The first nMP children are shown and the rest hidden: with nMaxMP 5 and nMP 3,
                // children 0–2 are on and 3–4 are off. objMPGage needs at least nMaxMP children.
                for (int i = 0; i < pinfo.nMaxMP; ++i)
                {
                    if (i < pinfo.nMP)
                        objMPGage.transform.GetChild(i).gameObject.SetActive(true);
                    else if (i >= pinfo.nMP)
                        objMPGage.transform.GetChild(i).gameObject.SetActive(false);
                }

                // bClearProc makes the death result run once, and the break ends the loop so the
                // HUD keeps its final values.
                if (AppData.bClearProc == false  &&  Player.GetComponent<PlayerCtrl>().info.fHP <= 0)
                {
                    AppData.bClearProc = true;
                    Result(0);
                    break;
                }
            }
            yield return null;
        }
    }

    void Result(int _ret)
    {        
        // A value of 1 means a clear; any other value means a failure.
        if (_ret == 1)
        {
            if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
            {
                ResultGoldMode();
            }
            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
            {
                ResultLoonMode();
            }
        }
        else
        {
            // A death in gold mode raises an archive counter; loon mode records nothing here.
            if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
            {
                ArchiveDatas.dicArchiveParams["deathfromgoldgoblin"]++;
            }
        }

        if(_ret == 1)
        {
            SoundManager.Instance.Play("sfx_stage_clear_01");

            // The hidden-status bonus goes into popup slot 1 and is added to status points; slot 0
            // was filled by the mode's result method.
            int nBonusHiddenStatus = HiddenStatus.Instance.Reflesh();
            if (nBonusHiddenStatus > 0)
            {
                DayDClearMsgPopup.instance.nResultCodes[1] = ItemData.nStatusPointID;
                DayDClearMsgPopup.instance.nResultCounts[1] = nBonusHiddenStatus;

                AppData.nStatusPoint += nBonusHiddenStatus;
            }

            DayDClearMsgPopup.instance.Show();
        }
        else
        {
            SoundManager.Instance.Play("sfx_stage_fail_01");
        
            DayDFailMsgPopup.instance.Show();
        }
	}

    void CamReset()
    {
        Vector3 campos = Camera.main.transform.position;
        // Vector3 is a value type, so CamCtrl adjusts a local copy by ref against the player's
        // position, and the result is then written back to the camera.
        Camera.main.GetComponent<CamCtrl>().CamPosModulate(ref campos, Player.transform.position);
        Camera.main.transform.position = campos;
    }
    #endregion

    #region SlotSkill 사용 쿨타임 체크
    
    /// <summary>
    /// Blink always uses the "Cool" overlay and info.fBlinkCooltime, whatever preset is active.
    /// </summary>
    public void OnBlinkCoolTimer()
    {
        GameObject Cool = null;
        
        Cool = skillbuttons[3].transform.parent.transform.Find("Cool").gameObject;
        
        if (Player.GetComponent<PlayerCtrl>().IsFirable(3, AppData.nCurrentSkillPreset) && Cool.GetComponent<SkillCooltime>().nState == 2)
        {
            float nCooltime = 0;
            nCooltime = Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime;

            Cool.GetComponent<SkillCooltime>().CoolDown(nCooltime);
            Player.GetComponent<PlayerCtrl>().SkillFire(3, 0);
        } else
        {
            SoundManager.Instance.Play("sfx_stage_cooltime_01");
        }
    }
    #endregion

    #region UI Scene Flow functions
    /// <summary>
    /// Skipped while imgHit's tween is enabled, so a running hit flash, low-HP warning or warning
    /// glow is not restarted.
    /// </summary>
    public void OnHitUIAnim()
    {
        if (imgHit.GetComponent<UITweenColor>().enabled == false)
        {
            procHit = StartCoroutine(HitUIProc());
        }
    }

    /// <summary>
    /// Skipped while the imgDie tween is still running from the previous kill.
    /// </summary>
    public void OnMobDieUIAnim()
    {
        if (imgDie.GetComponent<UITweenColor>().enabled == false)
        {
            procDie = StartCoroutine(MobDieUIProc());
        }
    }
    
    /// <summary>
    /// Flashes white to transparent over 0.1 s, waits twice that, then forces full transparency and
    /// disables the tween so the next kill can flash again.
    /// </summary>
    IEnumerator MobDieUIProc()
    {
        var col = imgDie.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.white;
        col.endColor = new Color(1, 1, 1, 0);
        col.Restart();

        yield return new WaitForSeconds(col.duration * 2.0f);
        col.enabled = false;
        imgDie.color = new Color(1, 1, 1, 0);

        procDie = null;
    }
    /// <summary>
    /// Same flow as the kill flash, but red on imgHit; it clears procHit at the end so
    /// RefleshPlayerInfo knows there is nothing left to stop.
    /// </summary>
    IEnumerator HitUIProc()
    {
        var col = imgHit.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();

        yield return new WaitForSeconds(col.duration * 2.0f);
        col.enabled = false;
        imgHit.color = new Color(1, 0, 0, 0);

        procHit = null;
    }

    /// <summary>
    /// Pulses imgHit red with a 1-second tween and loops the heartbeat until HP rises above 30% of
    /// max, then clears both and frees procEmergency so the warning can start again.
    /// </summary>
    IEnumerator AreYouOk()
    {
        var col = imgHit.GetComponent<UITweenColor>();
        col.duration = 1.0f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();

        SoundManager.Instance.Loop("sfx_character_heartbeat_01", true);
        SoundManager.Instance.Play("sfx_character_heartbeat_01");     

        // HP is checked after each frame, so recovering to 31% ends the warning on the next frame.
        do
        {
            yield return null;
        }
        while (!((float)Player.GetComponent<PlayerCtrl>().info.fHP / (float)Player.GetComponent<PlayerCtrl>().info.fMaxHP > 0.3f));

        SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
        SoundManager.Instance.Stop("sfx_character_heartbeat_01");

        col.enabled = false;
        imgHit.color = new Color(1, 0, 0, 0);

        procEmergency = null;
    }

    public void WarringGlow(float _timer)
    {
        StartCoroutine(WarringGlowProc(_timer));
    }

    /// <summary>
    /// Stretches the tween to three times its current duration for _timer seconds, then restores
    /// the saved value; for example, 0.1 becomes 0.3.
    /// </summary>
    IEnumerator WarringGlowProc(float _timer)
    {
        var col = imgHit.GetComponent<UITweenColor>();
        float orid = col.duration;

        col.enabled = true;
        col.duration = orid * 3.0f;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();

        yield return new WaitForSeconds(_timer);

        col.enabled = false;
        col.duration = orid;
        imgHit.color = new Color(1, 0, 0, 0);
    }

    IEnumerator DungeonTimer()
    {
        bool bBefore5Sec = false;

        // Shown with N0, so 4.6 seconds reads as 5.
        while (fCurrentTimer > 0)
        {
            txtTimer.text = string.Format("{0:N0}", fCurrentTimer);

            yield return null;
            fCurrentTimer -= Time.deltaTime;

            // The countdown sound starts once, on the first frame the timer is at or below 5
            // seconds.
            if (bBefore5Sec == false)
            {
                if (fCurrentTimer <= 5.0f)
                {
                    bBefore5Sec = true;
                    SoundManager.Instance.Loop("sfx_daily_countdown_01", true);
                    SoundManager.Instance.Play("sfx_daily_countdown_01");
                }
            }
        }

        // The loop is turned off whether or not the sound ever started.
        SoundManager.Instance.Loop("sfx_daily_countdown_01", false);
        SoundManager.Instance.Stop("sfx_daily_countdown_01");

        //scene should end. result out
        if (Player.GetComponent<PlayerCtrl>().info.fHP > 0)
            Result(1);
    }
    #endregion

    public void RevivalGoldGBL()
    {
        StartCoroutine(ProcRevivalGoldGBL());
    }

    /// <summary>
    /// After five seconds a goblin is taken from the pool again and re-initialised.
    /// </summary>
    IEnumerator ProcRevivalGoldGBL()
    {
        yield return new WaitForSeconds(5.0f);

        GameObject cloned = Monsters.Alloc();
        if(cloned)
        {
            // The spot is random within x −8..8 and y −3.8..3.8; if Alloc returns nothing, no
            // goblin appears.
            cloned.transform.position = new Vector3(UnityEngine.Random.Range(-8f, 8f), UnityEngine.Random.Range(-3.8f, 3.8f), 0);
            cloned.GetComponent<GoldGoblinCtrl>().Init();
        }
    }

    public void ResultGoldMode()
    {
        // The stage gold is recomputed from kills and added to the player's coins.
        AppData.nGoldInStage = nGoldKillCount * 100;
		AppData.nCoin += AppData.nGoldInStage;

        // 10회 이상 학살
        if(HiddenStatus.Instance.GetValue("goldgblkill_10") < 10f  &&  nGoldKillCount >= 10)
        {
            // Each kill milestone adds its amount only while the stored value is below it: 25
            // kills add 10 and 20 on the first such clear, and the 30 milestone also needs
            // bDontSkill.
            HiddenStatus.Instance.AddValue("goldgblkill_10", 10f);
        }

        // 20회 이상 학살
        if(HiddenStatus.Instance.GetValue("goldgblkill_20") < 20f  &&  nGoldKillCount >= 20)
        {
            HiddenStatus.Instance.AddValue("goldgblkill_20", 20f);
        }
        
        // 30회 이상 학살, 단 스킬 사용 없이
        if(HiddenStatus.Instance.GetValue("noskill_goldgbl_30") < 30f  &&  nGoldKillCount >= 30  &&  bDontSkill)
        {
            HiddenStatus.Instance.AddValue("noskill_goldgbl_30", 30f);
        }

        // Popup slot 0 gets the coin item ID and the amount.
        DayDClearMsgPopup.instance.nResultCodes[0] = ItemData.nCoinID;
        DayDClearMsgPopup.instance.nResultCounts[0] = AppData.nGoldInStage;
    }

	public void ResultLoonMode()
	{
        // Reset here so a missing golem counts as 0 damage.
        fLoonDMCheck = 0;

        var boss = GameObject.FindGameObjectWithTag("Enemy");
        if (boss && boss.GetComponent<LoonGolemCtrl>())
        {
            fLoonDMCheck = boss.GetComponent<LoonGolemCtrl>().fYourDmg;
        }

		//사망하거나 최소 대미지보다 낮으면 루니  : 최소
		if(Player.GetComponent<PlayerCtrl>().info.fHP <= 0 || fLoonDMCheck < 300 )
		{
			// Death, or less than 300 damage, gives exactly 1 loon.
			AppData.nLoonInStage = 1;
		}
		//300 이상  루니  : 보통
		else if (300 <= fLoonDMCheck &&  fLoonDMCheck <450) 
		{
			// Random.Range with ints excludes the maximum, so this tier gives 2–4; 520 damage
			// falls in the next tier and gives 3–5.
			AppData.nLoonInStage = UnityEngine.Random.Range(2, 5);
		}
		//450 이상  루니 : 조금 많이
		else if (450 <= fLoonDMCheck &&  fLoonDMCheck <600) 
		{
			AppData.nLoonInStage = UnityEngine.Random.Range(3, 6);
		}
		//600 이상  루니 : 꽤 많이
		else if (600 <= fLoonDMCheck &&  fLoonDMCheck <800) 
		{
			AppData.nLoonInStage = UnityEngine.Random.Range(4, 8);
		}
		//800 이상  루니 : 많이
		else if (800 <= fLoonDMCheck &&  fLoonDMCheck <1000) 
		{
			AppData.nLoonInStage = UnityEngine.Random.Range(5, 9);
		}
		//1000 이상  루니 : 많이+
		else if (1000 <= fLoonDMCheck) 
		{
			// 1000 damage or more gives 6–10 loons.
			AppData.nLoonInStage = UnityEngine.Random.Range(6, 11);
		}

		AppData.nRoon += AppData.nLoonInStage;

		// daydamage is overwritten with this round's damage, while looncount accumulates across
		// rounds.
		ArchiveDatas.dicArchiveParams ["daydamage"] = (int) fLoonDMCheck;
		ArchiveDatas.dicArchiveParams ["looncount"] += AppData.nLoonInStage;

        // 누적 1만 이상 파괴
        if (HiddenStatus.Instance.GetValue("loongolem_damage_10000") < 10000f)
        {
            // Damage is added only while the stored total is under 10000.
            HiddenStatus.Instance.AddValue("loongolem_damage_10000", fLoonDMCheck);
        }

        DayDClearMsgPopup.instance.nResultCodes[0] = ItemData.nLoonID;
        DayDClearMsgPopup.instance.nResultCounts[0] = AppData.nLoonInStage;
    }

	public void PrintComboView()
	{
		// Does nothing when no ComboView is assigned.
		if (ComboView != null)
		{
			ComboView.GetComponent<ComboView>().View();
		}
	}

    #region Init Stage on DayDungeon

    private void DDInit_gold()
    {
        StartCoroutine(Create_GoldGBL());
    }

    IEnumerator Create_GoldGBL()
    {
        // Layouts are loaded by AppData.nMaxStageNum + 1; if the monster layout is missing, the
        // coroutine ends with nothing spawned.
        string stage = "Prefabs/instage/StageMonsterData/stage_in_mob_" + (AppData.nMaxStageNum + 1);
        GameObject prefab = Resources.Load<GameObject>(stage);
        GameObject prefab_statics = Resources.Load<GameObject>("Prefabs/instage/StageSteps/step_in_statics_" + (AppData.nMaxStageNum + 1));

        if (prefab == null)
            yield break;

        GameObject monster = Resources.Load<GameObject>("Prefabs/Monsters/GoldGoblin");
        GameObject wall = Resources.Load<GameObject>("Prefabs/instage/Objs/GoldWall");
        StageData data = prefab.GetComponent<StageData>();
        StaticsData statics_data = prefab_statics.GetComponent<StaticsData>();

        // Pool sizes follow the layout: one goblin per wave-0 position, one wall per StaticsData
        // entry, and one coin per monster.
        nMaxMonsterCount = data.liWaves[0].liPosInWave.Count;
        Monsters.Init(nMaxMonsterCount, monster);
        Statics.Init(statics_data.liWalls.Count, wall);
        Coins.Init(Monsters.Count, Resources.Load<GameObject>("Prefabs/Coin"));

        // One goblin per frame; each gets its wave-0 position, nState −1, load data marked bDirty,
        // and the same position as vInitPos. Init runs later from InitMobs.
        for (int i = 0; i < nMaxMonsterCount; i++)
        {
            GameObject clone = Monsters.Alloc();
            if (clone)
            {
                clone.transform.position = data.liWaves[0].liPosInWave[i];
                clone.GetComponent<GoldGoblinCtrl>().info.nState = -1;
                clone.GetComponent<GoldGoblinCtrl>().LoadData = data.liWaves[0].liDataInWave[i];
                clone.GetComponent<GoldGoblinCtrl>().LoadData.bDirty = true;
                clone.GetComponent<GoldGoblinCtrl>().vInitPos = data.liWaves[0].liPosInWave[i];
            }

            yield return null;
        }

        for (int i = 0; i < Statics.Count; ++i)
        {
            GameObject clone = Statics.Alloc();
            if (clone)
            {
                clone.transform.position = statics_data.liWalls[i].vPos;
            }

            yield return null;
        }
    }
    
    private void DDInit_loon()
    {
        StartCoroutine(Create_Loon());
    }

    IEnumerator Create_Loon()
    {
        // Loon layouts use nMaxStageNum + 2, and only the first wave-0 entry is spawned.
        string stage = "Prefabs/instage/StageMonsterData/stage_in_mob_" + (AppData.nMaxStageNum + 2);
        GameObject prefab = Resources.Load<GameObject>(stage);
        GameObject prefab_statics = Resources.Load<GameObject>("Prefabs/instage/StageSteps/step_in_statics_" + (AppData.nMaxStageNum + 2));
        
        if (prefab == null)
            yield break;

        GameObject monster = Resources.Load<GameObject>("Prefabs/Monsters/LoonGolem");
        GameObject wall = Resources.Load<GameObject>("Prefabs/instage/Objs/DontGround");
        StageData data = prefab.GetComponent<StageData>();
        StaticsData statics_data = prefab_statics.GetComponent<StaticsData>();
        
        nMaxMonsterCount = 1;

        Monsters.Init(nMaxMonsterCount, monster);
        Coins.Init(Monsters.Count, Resources.Load<GameObject>("Prefabs/Coin"));
        Statics.Init(statics_data.liWalls.Count, wall);

        // Ground pieces are all placed in one frame, each with the position and scale from the
        // layout.
        for (int i = 0; i < Statics.Count; ++i)
        {
            GameObject clone = Statics.Alloc();
            if (clone)
            {
                clone.transform.position = statics_data.liWalls[i].vPos;
                clone.transform.localScale = statics_data.liWalls[i].vScale;
            }
        }

        for (int i = 0; i < nMaxMonsterCount; i++)
        {
            GameObject clone = Monsters.Alloc();
            if (clone)
            {
                clone.transform.position = data.liWaves[0].liPosInWave[i];
                // The golem is rotated −90 degrees about Z before its data is set.
                clone.transform.rotation = Quaternion.Euler(0, 0, -90);
                clone.GetComponent<LoonGolemCtrl>().info.nState = -1;
                clone.GetComponent<LoonGolemCtrl>().LoadData = data.liWaves[0].liDataInWave[i];
                clone.GetComponent<LoonGolemCtrl>().LoadData.bDirty = true;
                clone.GetComponent<LoonGolemCtrl>().vInitPos = data.liWaves[0].liPosInWave[i];
            }

            yield return null;
        }
    }
    #endregion

    IEnumerator CountDown()
    {
        float nTimer = 0;
        float nMaxTimer = 3.0f;
        imgCnt.gameObject.SetActive(true);

        // Spawning starts at the same moment as the countdown, so monsters load while the numbers
        // are shown.
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
        {
            DDInit_gold();
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {
            DDInit_loon();
        }

        // InitMobs runs in parallel and waits 1.5 seconds before calling Init on the pool entries.
        StartCoroutine(InitMobs());

        while (nTimer < nMaxTimer)
        {
            // sprnum is the whole seconds elapsed, and the index runs backwards: t = 0.4 shows
            // sprCnt[2], t = 1.2 shows sprCnt[1], and t = 2.7 shows sprCnt[0]. sprCnt needs at
            // least three entries.
            int sprnum = (int)(3.0f * (nTimer / nMaxTimer));
            Sprite nSpr = sprCnt[(3 - sprnum) - 1];
            imgCnt.sprite = nSpr;
            // The image is resized to the sprite's texture rect, so each number keeps its own
            // pixel size.
            imgCnt.gameObject.GetComponent<RectTransform>().sizeDelta = nSpr.textureRect.size;
            yield return null;
            nTimer += Time.deltaTime;
        }

        imgCnt.gameObject.SetActive(false);
        // The round timer starts only after the countdown image is hidden.
        StartCoroutine(DungeonTimer());
    }

    IEnumerator InitMobs()
    {
        yield return new WaitForSeconds(1.5f);

        // The loop covers the pool's full count and skips entries for which Get returns nothing.
        for (int i = 0; i < Monsters.Count; ++i)
        {
            var obj = Monsters.Get(i);
            if (obj)
            {
                if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
                {
                    obj.GetComponent<GoldGoblinCtrl>().Init();
                }
                else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
                {
                    obj.GetComponent<LoonGolemCtrl>().Init();
                }
            }

            yield return null;
        }
    }

    private void OnApplicationQuit()
    {
        // The quit time and the app data are saved when the application closes mid-round.
        AppData.SaveLastedTime(GameTime.Now);
        AppData.OnlySave();
    }
}
