/*
 * Runs the world boss battle scene. Start resets per-run gold and combo, sets the background and,
 * offline, creates the player before calling InitAfterPlayerCreate. That method starts a per-frame
 * HUD loop, binds the four skill buttons and starts a countdown that spawns the boss through
 * WBInit and then runs the battle timer. The HUD loop ends the run with Failed at zero HP or Clear
 * at the kill target, and an expired timer with the player alive also calls Clear. bResultShown
 * lets only the first of these show the result popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WorldBossSceneCtrl : MonoBehaviour
{
    public int nMaxMonsterCount = 1;
    public int nMaxCoinCount = 1;
    /// <summary>
    /// Kills needed to clear; WBInit sets it to 1 along with the monster count.
    /// </summary>
    public int nWantKillCount;
    /// <summary>
    /// Seconds left in the battle, counted down by DungeonTimer once the countdown ends.
    /// </summary>
    public float fCurrentTimer=60f;
    public float fMaxTimer = 60f;
    public Text txtCoin;
    public Text txtHP;
    public Text txtRoon;
    public Text txtStage;
    public Text txtTimer;
    public Text txtBullet;
    public GameObject objHPGage;
    public GameObject objMPGage;
    public Sprite noneSelected;
    public Sprite[] sprCnt;
    public Image imgHit;
    public Image imgDie;
    public Image imgCnt;
    public GameObject Player;
    public GameObject clearfail;
    public GameObject CautionPopup;
    public GameObject[] BG;
    /// <summary>
    /// Background sprites keyed by world boss name, read by InitEtc.
    /// </summary>
    public SerializeableDictionary dicBGSpr = new SerializeableDictionary();

    public GameObject cooltimer;
    public Image[] imgSlots;
    public Image imgBulletGage;

    public Button[] skillbuttons;
    public GameObject Slot_swap;
    public GameObject Check_Reload;

    /// <summary>
    /// Handles of running effect coroutines; procEmergency also keeps a second low-HP effect from
    /// starting while one runs.
    /// </summary>
    Coroutine procHit;
    Coroutine procDie;
    Coroutine procEmergency;
    /// <summary>
    /// Set by the first of Clear or Failed so the result popup is shown at most once.
    /// </summary>
    bool bResultShown;

    public ObjectPool Monsters = new ObjectPool();
    public ObjectPool Coins = new ObjectPool();

    void Start()
    {
        CautionPopup.SetActive(false);
        imgCnt.gameObject.SetActive(false);
        AppData.nGoldInStage = 0;
        AppData.nComboInStage = -1;    // as the other stage scenes: the combo starts anew each run
        InitEtc(AppData.strWorldBossName);

        // In net mode Start creates no player and does not run InitAfterPlayerCreate.
        if (AppData.bNetMode == false)
        {
            //플레이어 생성
			 Player = AppData.CreatePlayer(AppData.GetItemData(AppData.nCloth).strName, false);
            // Auto play is switched off before Init so the player is controlled by hand.
            Player.GetComponent<PlayerCtrl>().bAuto = false;
            Player.GetComponent<PlayerCtrl>().Init();

            //플레이어 초기화
            Player.transform.position = Vector3.zero;

            InitAfterPlayerCreate();
        }
    }

    public void InitAfterPlayerCreate()
    {
        StartCoroutine(RefleshPlayerInfo());
        GameObject.Find("LoadEffect").GetComponent<ToMainLoadingEffect>().Fire();
        txtStage.text = string.Format("World Boss");

        cooltimer.SetActive(false);

        RefleshSkillSlot();
        // Buttons 0 to 2 fire the active preset's skills; button 3 is the blink, which has its own
        // cooldown path.
        skillbuttons[0].onClick.AddListener(() => CoolDown(0));
        skillbuttons[1].onClick.AddListener(() => CoolDown(1));
        skillbuttons[2].onClick.AddListener(() => CoolDown(2));
        skillbuttons[3].onClick.AddListener(() => OnBlinkCoolTimer());

        //관전모드때문에 강제로 도는 동작을 넣었다.
        Camera.main.gameObject.GetComponent<CamCtrl>().CheckPlayer();

        // The wb_enter21 counter grows by one per entry and stops at 21.
        if(HiddenStatus.Instance.GetValue("wb_enter21") < 21f)
        {
            HiddenStatus.Instance.AddValue("wb_enter21", 1f);
        }

        // The countdown is started last; it spawns the boss and then starts the timer.
        StartCoroutine(CountDown());
    }

    public void RefleshSkillSlot()
    {
        // Preset 0 reads slots 1 to 3, any other preset slots 4 to 6.
        string[] skillname = new string[]{ "", "", "" };
        if(AppData.nCurrentSkillPreset == 0)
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

        List<Sprite> skillicons = new List<Sprite>(SkillStates.Instance.skillicons);
        // Same name rule as the skill icons: the name must appear after the sprite name's first
        // character, and no match shows noneSelected.
        Sprite sprSkill1 = skillicons.Find(idx => idx.name.IndexOf(skillname[0].ToString().ToLower()) > 0);
        Sprite sprSkill2 = skillicons.Find(idx => idx.name.IndexOf(skillname[1].ToString().ToLower()) > 0);
        Sprite sprSkill3 = skillicons.Find(idx => idx.name.IndexOf(skillname[2].ToString().ToLower()) > 0);
        imgSlots[0].overrideSprite = (sprSkill1 != null) ? sprSkill1 : noneSelected;
        imgSlots[1].overrideSprite = (sprSkill2 != null) ? sprSkill2 : noneSelected;
        imgSlots[2].overrideSprite = (sprSkill3 != null) ? sprSkill3 : noneSelected;
    }

    public void CoolDown(int _idx)
    {
        GameObject timer = null;
        // Each button parent holds one cooldown object per preset, Cool for preset 0 and Cool (1)
        // otherwise.
        if (AppData.nCurrentSkillPreset == 0)
        {
            timer = skillbuttons[_idx].transform.parent.transform.Find("Cool").gameObject;
        }
        else
        {
            timer = skillbuttons[_idx].transform.parent.transform.Find("Cool (1)").gameObject;
        }

        // The skill fires only when the player allows it and this preset's timer is in RUN; the
        // cooldown length comes from the matching list, Skills or Skills_slot2.
        if (Player.GetComponent<PlayerCtrl>().IsFirable(_idx, AppData.nCurrentSkillPreset) &&
            timer.GetComponent<SkillCooltime>().nState == (int)SkillCooltime.STATE.RUN)
        {
            float fCool = 0;
            if (AppData.nCurrentSkillPreset == 0)
            {
                fCool = Player.GetComponent<PlayerCtrl>().Skills[_idx].fCoolTime;
            }
            else
            {
                fCool = Player.GetComponent<PlayerCtrl>().Skills_slot2[_idx].fCoolTime;
            }
            timer.GetComponent<SkillCooltime>().CoolDown(fCool);
            Player.GetComponent<PlayerCtrl>().SkillFire(_idx, AppData.nCurrentSkillPreset);
        }
        else
        {
            // A refused press only plays the cooldown sound.
            SoundManager.Instance.Play("sfx_stage_cooltime_01");
        }
    }
    public void SwapSlot()
    {
        // Swapping is gated by its own timer being in RUN, and afterwards is held off for 0.5
        // seconds.
        if (Slot_swap.GetComponent<SkillSwapCooltime>().nState == (int)SkillSwapCooltime.STATE.RUN)
        {
            if (AppData.nCurrentSkillPreset == 0)
            {
                AppData.nCurrentSkillPreset = 1;
                // For each of the three slots the old preset's timer is switched off and the new
                // one's on, so only the active preset's cooldowns show.
                for (int i = 0 ; i < 3; ++i)
                {
                    GameObject timer = skillbuttons[i].transform.parent.transform.Find("Cool").gameObject;
                    GameObject timer2 = skillbuttons[i].transform.parent.transform.Find("Cool (1)").gameObject;
                    timer.GetComponent<SkillCooltime>().Off();
                    timer2.GetComponent<SkillCooltime>().On();
                }
            }
            else
            {
                AppData.nCurrentSkillPreset = 0;
                for (int i = 0 ; i < 3; ++i)
                {
                    GameObject timer = skillbuttons[i].transform.parent.transform.Find("Cool").gameObject;
                    GameObject timer2 = skillbuttons[i].transform.parent.transform.Find("Cool (1)").gameObject;
                    timer.GetComponent<SkillCooltime>().On();
                    timer2.GetComponent<SkillCooltime>().Off();
                }
            }

            RefleshSkillSlot();
            // The label is one-based: preset 0 shows slot1, preset 1 shows slot2.
            Slot_swap.GetComponentInChildren<Text>().text = string.Format("slot{0}",AppData.nCurrentSkillPreset+1);
            Slot_swap.GetComponent<SkillSwapCooltime>().CoolDown(0.5f);
        }
    }

    IEnumerator RefleshPlayerInfo()
    {
        // Runs once per frame until a result is reached; while Player is null it only waits.
        while (true)
        {
            if (Player != null)
            {
                PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();
                //bullet_dash(공격횟수제) 기믹이다.
                PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;

                // Remaining basic attacks, e.g. a max of 10 with 3 used shows 7/10 and fills the
                // gauge to 0.7.
                int currentBullet = AppData.nMaxBasicAttackCount - AppData.nCurrentBasicAttackCount;

                txtCoin.text = string.Format("{0}", AppData.nCoin);
                txtRoon.text = string.Format("{0}", AppData.nRoon);
                txtBullet.text = string.Format("{0}/{1}",currentBullet, AppData.nMaxBasicAttackCount);
                imgBulletGage.fillAmount = (float)(currentBullet) / (float)(AppData.nMaxBasicAttackCount);
                // The reload marker follows PlayerCtrl's full-reload check every frame.
                Check_Reload.SetActive(ctrl.IsReload_AllBullet());

                GameObject barH = objHPGage.transform.Find("H").gameObject;
                Vector2 hpratio = barH.transform.localScale;
                // The HP bar is scaled in x by the HP ratio, e.g. 250 of 1000 gives 0.25.
                hpratio.x = (float)info.fHP / (float)info.fMaxHP;
                txtHP.text = string.Format("{0:N0}/{1:N0}", info.fHP, info.fMaxHP);
                barH.transform.localScale = hpratio;
                // A ratio above 0 and at most 0.3 starts the heartbeat effect once, first stopping
                // any hit flash; at 0 or below, a running heartbeat is stopped and the red overlay
                // cleared.
                if (hpratio.x > 0.0f && hpratio.x <= 0.3f && procEmergency == null)
                {
                    if (procHit != null)
                    {
                        StopCoroutine(procHit);
                    }
                    procEmergency = StartCoroutine(AreYouOk());
                }
                else if(hpratio.x <= 0.0f)
                {
                    if (procEmergency != null)
                    {
                        StopCoroutine(procEmergency);
                        procEmergency = null;
                        SoundManager.Instance.Loop("sfx_character_heartbeat_01",false);
                        SoundManager.Instance.Stop("sfx_character_heartbeat_01");
                        imgHit.GetComponent<UITweenColor>().enabled = false;
                        imgHit.color = new Color(1, 0, 0, 0);
                    }
                }


                // One child per MP point: indexes below nMP turn white, the rest gray, e.g. nMaxMP
                // 5 and nMP 2 give two white and three gray; objMPGage needs at least nMaxMP
                // children.
                for (int i = 0; i < info.nMaxMP; ++i)
                {
                    if (i < info.nMP)
                    {
                        objMPGage.transform.GetChild(i).gameObject.GetComponent<Image>().color = Color.white;
                    }
                    else if(i >= info.nMP)
                    {
                        objMPGage.transform.GetChild(i).gameObject.GetComponent<Image>().color = Color.gray;
                    }
                }

                // Death is checked before the kill target, so a frame with both fails the run;
                // either result ends this loop.
                if(info.fHP <= 0)
                {
                    Failed();
                    break;
                }
                else if(Monsters.Count > 0 && 
                    info.nCurrentKillCount >= nWantKillCount)
                {
                    Clear();
                    break;
                }
            }
            
            yield return null;
        }
    }

    void Clear()
    {
        if (bResultShown)
        {
            return;
        }
        bResultShown = true;
        CamReset();
        SoundManager.Instance.Play("sfx_stage_clear_01");
        // Both outcomes add the points returned by HiddenStatus.Reflesh to nStatusPoint before the
        // popup opens; Result is 1 for a clear and 0 for a fail.
        AppData.nStatusPoint += HiddenStatus.Instance.Reflesh();

        WorldBossResultMsgPopup.instance.Result = 1;
        WorldBossResultMsgPopup.instance.Show();
    }

    void Failed()
    {
        if (bResultShown)
        {
            return;
        }
        bResultShown = true;
        CamReset();
        SoundManager.Instance.Play("sfx_stage_fail_01");
        AppData.nStatusPoint += HiddenStatus.Instance.Reflesh();

        WorldBossResultMsgPopup.instance.Result = 0;
        WorldBossResultMsgPopup.instance.Show();
    }

    void CamReset()
    {
        Vector3 camPos = Camera.main.transform.position;
        // CamPosModulate adjusts a copy of the camera position through ref against the player
        // position, and the result is written back.
        Camera.main.GetComponent<CamCtrl>().CamPosModulate(ref camPos, Player.transform.position);
        Camera.main.transform.position = camPos;
    }

    public void OnBlinkCoolTimer()
    {
        GameObject timer = null;
        // The blink always uses the Cool timer and fires with preset 0 whatever preset is active,
        // with its cooldown from info.fBlinkCooltime.
        timer = skillbuttons[3].transform.parent.transform.Find("Cool").gameObject;

        if (Player.GetComponent<PlayerCtrl>().IsFirable(3, AppData.nCurrentSkillPreset) &&
            timer.GetComponent<SkillCooltime>().nState == (int)SkillCooltime.STATE.RUN)
        {
            float fCool = 0;
            fCool = Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime;
            timer.GetComponent<SkillCooltime>().CoolDown(fCool);
            Player.GetComponent<PlayerCtrl>().SkillFire(3, 0);
        }
        else
        {
            SoundManager.Instance.Play("sfx_stage_cooltime_01");
        }
    }

    public void OnHitUIAnim()
    {
        // A flash starts only while the tween is disabled, so hits during a flash or the heartbeat
        // effect, which both keep it enabled, are ignored.
        if (imgHit.GetComponent<UITweenColor>().enabled == false)
        {
            procHit = StartCoroutine(HitUIProc());
        }
    }

    public void OnMobDieUIAnim()
    {
        if (imgDie.GetComponent<UITweenColor>().enabled == false)
        {
            procDie = StartCoroutine(MobDieUIProc());
        }
    }

    IEnumerator MobDieUIProc()
    {
        UITweenColor col = imgDie.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.white;
        col.endColor = new Color(1, 1, 1, 0);
        col.Restart();

        // The wait is twice the 0.1 second fade, 0.2 seconds, before the tween stops and the image
        // goes transparent.
        yield return new WaitForSeconds(col.duration * 2);

        col.enabled = false;
        Color alpha = new Color(1, 1, 1, 0);
        imgDie.color = alpha;
        procDie = null;
    }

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
        Color alpha = new Color(1, 0, 0, 0);
        imgHit.color = alpha;
        procHit = null;
    }
    IEnumerator AreYouOk()
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 1f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();

        SoundManager.Instance.Loop("sfx_character_heartbeat_01",true);
        SoundManager.Instance.Play("sfx_character_heartbeat_01");

        // Checked every frame from the next one on; the effect ends once the HP ratio rises above
        // 0.30.
        while (true)
        {
            yield return null;

            if((float)Player.GetComponent<PlayerCtrl>().info.fHP 
                / 
                (float)Player.GetComponent<PlayerCtrl>().info.fMaxHP > 0.30f)
            {
                break;
            }
        }

        SoundManager.Instance.Loop("sfx_character_heartbeat_01",false);
        SoundManager.Instance.Stop("sfx_character_heartbeat_01");

        col.enabled = false;
        Color alpha = new Color(1, 0, 0, 0);
        imgHit.color = alpha;
        // Clearing the handle lets RefleshPlayerInfo start the effect again on a later drop.
        procEmergency = null;
    }

    public void WarringGlow(float _timer)
    {
        StartCoroutine(WarringGlowProc(_timer));
    }
    IEnumerator WarringGlowProc(float _timer)
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        // The tween runs at three times its stored duration for _timer seconds, e.g. 0.1 becomes
        // 0.3, and the stored duration is put back afterwards.
        float orid = col.duration;
        col.enabled = true;
        col.duration = orid * 3f;
        col.startColor = Color.red;
        col.endColor = new Color(1, 0, 0, 0);
        col.Restart();

        yield return new WaitForSeconds(_timer);

        col.enabled = false;
        col.duration = orid;
        Color alpha = new Color(1, 0, 0, 0);
        imgHit.color = alpha;
    }

    public void ShutupTalk()
    {
        AppData.bTipAutoTarget = false;
    }

    IEnumerator DungeonTimer()
    {
        while (fCurrentTimer > 0f)
        {
            // The label rounds to whole seconds, e.g. 59.6 shows 60.
            txtTimer.text = string.Format("{0:N0}", fCurrentTimer);
            yield return null;

            fCurrentTimer -= Time.deltaTime;
        }

        // Running out the clock with HP above 0 counts as a clear.
        if (Player.GetComponent<PlayerCtrl>().info.fHP > 0f)
        {
            Clear();
        }
    }

    void WBInit()
    {
        // The stage data prefab is picked by nMaxStageNum + 3; without it WBInit returns, no boss
        // spawns and the timer still starts.
        GameObject goStageData = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageMonsterData/stage_in_mob_{0}", AppData.nMaxStageNum + 3));
        if (goStageData == null)
        {
            return;
        }
        StageData stageData = goStageData.GetComponent<StageData>();
        // The monster prefab name is the first using type cut before Ctrl, e.g. SlimeCtrl gives
        // Slime; a name without Ctrl makes Substring throw.
        string mobTypeString = stageData.liUsingType[0].Substring(0, stageData.liUsingType[0].IndexOf("Ctrl"));
        GameObject mobPrefab = Resources.Load<GameObject>(string.Format("Prefabs/Monsters/{0}", mobTypeString));

        //몹 생성
        nMaxMonsterCount = 1;
        nWantKillCount = 1;

        Monsters.Init(nMaxMonsterCount, mobPrefab);

        // Each monster takes position and data from wave 0 at its own index, faces -90 degrees on
        // z, is marked dirty, then gets Init called by reflection on its component of the first
        // using type.
        for (int i = 0; i < nMaxMonsterCount; ++i)
        {
            GameObject tempMob = Monsters.Alloc();
            if (tempMob) 
            {
                tempMob.transform.position = stageData.liWaves[0].liPosInWave[i];
                tempMob.transform.rotation = Quaternion.Euler(0, 0, 0 - 90f);
                tempMob.GetComponent<MonsterBase>().LoadData = stageData.liWaves[0].liDataInWave[i];
                tempMob.GetComponent<MonsterBase>().LoadData.bDirty = true;
                System.Type t = System.Type.GetType(stageData.liUsingType[0]);
                t.GetMethod("Init").Invoke(tempMob.GetComponent(t), null);
            }
        }
    }

    void InitEtc(string _name)
    {
        Object obj;
        // An unknown name leaves the backgrounds as they are.
        if (dicBGSpr.TryGetValue(_name, out obj))
        {
            Sprite spr = obj as Sprite;
            for (int i = 0; i < BG.Length; ++i)
            {
                BG[i].GetComponent<SpriteRenderer>().sprite = spr;
            }
        }
    }

    IEnumerator CountDown()
    {
        imgCnt.gameObject.SetActive(true);
        // Half a second blank, then three sprites of one second each, so the boss spawns about 3.5
        // seconds after the countdown starts.
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < 3; ++i)
        {
            imgCnt.overrideSprite = sprCnt[i];
            imgCnt.gameObject.GetComponent<UITweenColor>().Restart();
            yield return new WaitForSeconds(1);
        }
        
        //초기화
        WBInit();
        imgCnt.gameObject.SetActive(false);
        StartCoroutine(DungeonTimer());
    }

    void OnApplicationFocus(bool focus)
    {
    }
}
