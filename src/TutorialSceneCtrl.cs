/*
 * Drives the in-game tutorial. It swaps a fixed tutorial loadout onto the player, then runs a
 * chain of coroutines that teach moving, attacking, blinking and the three skills. At the end it
 * restores the saved loadout and loads the next scene. Most steps show a speech bubble over the
 * player, spotlight part of the UI through the focus material, point with the animated Here marker
 * and unlock only the touch target being taught, then wait on a flag, a distance or a monster's HP
 * before starting the next coroutine. In parallel, RefleshPlayerInfo mirrors AppData and
 * PlayerCtrl state into the HUD every frame and triggers the hit, low-HP and death effects.
 * Several Coroutine fields double as step markers that button handlers check to decide whether a
 * press advances the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;


public class TutorialSceneCtrl : MonoBehaviour
{
    public List<GameObject> Monsters = new List<GameObject>();
    public ObjectPool Coins = new ObjectPool();

    public Text txtCoin;
    public Text txtHP; 
    public Text txtRoon;
    public Text txtStage;
    public Text txtTotalTimer;
    public Text txtDiscript;
    public Text txtBullet;
    public GameObject objHPGage;
    public GameObject objMPGage;
    public Sprite noneSelected;
    public Image imgHit;
    public Image imgDie;
    public Button btnSkip;

    public VirtualPad pad;
    public VirtualPad_att pad_att;

    public GameObject Player = null;
    public GameObject clearfail;
    public GameObject CautionPopup;
    public Image[] imgSlots;
    public Image imgBulletGage;
    public Button[] skillbuttons;
    public GameObject Check_Reload;
    public GameObject ComboView;


    public GameObject PlayerDieAnim;

    /// <summary>
    /// Tutorial phase marker: 0 before start, 1 while the intro music plays, 2 once the loading
    /// image is hidden. IsFirstAtt acts only at 2, and GoQuestion compares it against 4.
    /// </summary>
    int nTutoState = 0;
    public GameObject Focus;
    public GameObject PlayerComeHere;
    public GameObject Here;
    public GameObject BigTutoDisc;

    /// <summary>
    /// Single speech-bubble instance created in Start and given the player as its parent object;
    /// every WaveMal reuses it.
    /// </summary>
    GameObject mal = null;
    /// <summary>
    /// Material of the Focus image; ProcSetFocusUI moves its _Alpha texture to pick the spotlighted
    /// screen area.
    /// </summary>
    Material matFocus = null;

    /// <summary>
    /// Handles to running coroutines, kept so they can be stopped or tested. Several are set back
    /// to null by their own coroutine when it finishes, and other code checks for that null.
    /// </summary>
    Coroutine procHit = null;
    Coroutine procDie = null;
    Coroutine procEmergency = null;
    Coroutine procFocus = null;
    Coroutine procMal = null;
    Coroutine procTuto = null;
    Coroutine procCheckMoveDist = null;
    Coroutine procSkill = null;
    Coroutine procAllCancelOrDontActions = null;

    /// <summary>
    /// Seconds since TotalTimerInStage started, updated every frame.
    /// </summary>
    public float fStagePlayTime;

    public GameObject minimap_s;
    /// <summary>
    /// Graphics whose raycastTarget gates touch input, addressed by index. The steps unlock 5 for
    /// moving, 0 for attacking, 4 for blinking and 1, 2, 3 for the skills.
    /// </summary>
    public List<Graphic> liTouchable = new List<Graphic>();
    public Button btnMini;

    void Start()
    {
        CautionPopup.SetActive(false);
        AppData.nGoldInStage = 0;
        AppData.nComboInStage = -1;
        AppData.prevHitTime = System.DateTime.MinValue;
        AppData.currHitTime = GameTime.Now;

        AppData.eMainMode = AppData.MAIN_MODE.Main_Tutorial;
        // Only offline mode builds the tutorial player here; in net mode the rest of Start is
        // skipped, including the call to InitAfterPlayerCreate.
        if (AppData.bNetMode == false)
        {
            // Save the real cloth, weapon, pet, skill levels and slot names so EndTuto can write
            // them back after the temporary tutorial loadout below overwrites them.
            nOri_Cloth = AppData.nCloth;
            nOri_Weapon = AppData.nWeapon;
            nOri_Pet = AppData.nPet;
            nOri_Skil1 = AppData.GetSkillState("FireExplosion");
            nOri_Skil2 = AppData.GetSkillState("FrostField");
            nOri_Skil3 = AppData.GetSkillState("ElectricBlast");
            strOri_Skill1 = AppData.strSkillSlot1;
            strOri_Skill2 = AppData.strSkillSlot2;
            strOri_Skill3 = AppData.strSkillSlot3;
            // Tutorial loadout: item IDs are offsets from the ItemData base IDs, and all three
            // skills are set to level 1 and placed in slots 1-3, which RefleshSkillSlot reads when
            // preset 0 is active.
            AppData.nCloth = ItemData.nClothID + 24;
            AppData.nWeapon = ItemData.nWeaponID + 21;
            AppData.nPet = ItemData.nPetID + 2;
            AppData.SetSkillState("FireExplosion", 1);
            AppData.SetSkillState("FrostField", 1);
            AppData.SetSkillState("ElectricBlast", 1);
            AppData.strSkillSlot1 = "FireExplosion";
            AppData.strSkillSlot2 = "FrostField";
            AppData.strSkillSlot3 = "ElectricBlast";

            // The player is created from the name of the cloth item just assigned, so the loadout
            // must be set first. Init runs before the position and stats below overwrite its
            // values.
            Player = AppData.CreatePlayer(AppData.GetItemData(AppData.nCloth).strName, false);
            Player.GetComponent<PlayerCtrl>().bAuto = false;
            Player.GetComponent<PlayerCtrl>().Init();
            Player.transform.position = Vector3.zero;
            Player.GetComponent<PlayerCtrl>().info.vDir = Vector2.right;
            Player.GetComponent<PlayerCtrl>().info.vMoveDir = Vector2.right;
            Player.GetComponent<PlayerCtrl>().info.fRunSpeed = 0;
            Player.GetComponent<PlayerCtrl>().info.fMPRatio = 0.1f;
            Player.GetComponent<PlayerCtrl>().info.fMaxHP = 1000;
            Player.GetComponent<PlayerCtrl>().info.fHP = 1000;

            // Shared speech bubble, kept hidden until WaveMal shows it.
            mal = Instantiate(Resources.Load<GameObject>("Prefabs/WorldUI"));
            mal.name = "WorldUI";
            mal.GetComponent<PlayerMalUI>().Parent = Player;
            mal.SetActive(false);
            // Take the focus material before hiding the overlay; every tutorial UI piece starts
            // hidden.
            matFocus = Focus.GetComponent<Image>().material;
            Focus.SetActive(false);
            PlayerComeHere.SetActive(false);
            Here.SetActive(false);
            BigTutoDisc.SetActive(false);

            InitAfterPlayerCreate();
        }
    }

    /// <summary>
    /// Starts the HUD refresh and the stage timer, wires the skill buttons and launches the first
    /// tutorial coroutine. Player must already be set, because the camera, the minimap and the
    /// coroutines all use it.
    /// </summary>
    public void InitAfterPlayerCreate()
    {
        StartCoroutine(RefleshPlayerInfo());

        // Expects an object named LoadEffect in the scene.
        GameObject go = GameObject.Find("LoadEffect");
        go.GetComponent<ToMainLoadingEffect>().OnColor(Color.black);
        txtStage.text = LocalizedDiscription.GetDiscript("disc_TutorialName");
        RefleshSkillSlot();
        // Listeners run in the order they are added. For buttons 0-2 the skill fires through
        // CoolDown before OnBtnSkill advances the lesson; for button 3, OnBlinkCoolTimer runs
        // before the dash flag is set.
        skillbuttons[0].onClick.AddListener(delegate { CoolDown(0); });
        skillbuttons[1].onClick.AddListener(delegate { CoolDown(1); });
        skillbuttons[2].onClick.AddListener(delegate { CoolDown(2); });
        skillbuttons[3].onClick.AddListener(delegate { OnBlinkCoolTimer(); });

        skillbuttons[0].onClick.AddListener(delegate { OnBtnSkill(0); });
        skillbuttons[1].onClick.AddListener(delegate { OnBtnSkill(1); });
        skillbuttons[2].onClick.AddListener(delegate { OnBtnSkill(2); });

        // Sets the flag Daaaaaaaaaash waits on, but only while that coroutine is running (procDash
        // non-null) and only once.
        skillbuttons[3].onClick.AddListener(delegate 
        {
            if( procDash != null & !bDash)
                bDash = true;
        });
        Camera.main.gameObject.GetComponent<CamCtrl>().CheckPlayer();

        AddMiniPlayer(Player);
        StartCoroutine(TotalTimerInStage());

        procTuto = StartCoroutine(TutorialAnim_First());
    }

    /// <summary>
    /// Shows the icons of the active preset: preset 0 uses slots 1-3, and any other preset uses
    /// slots 4-6.
    /// </summary>
    public void RefleshSkillSlot()
    {
        string[] skillname = { "", "", "" };
        if( AppData.nCurrentSkillPreset == 0)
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

        List<Sprite> li = new List<Sprite>(SkillStates.Instance.skillicons);
        // Only the skill name is lowercased, so a sprite matches when its name contains that
        // lowercase text at an index above 0. A slot with no matching sprite shows noneSelected.
        Sprite sprite1 = li.Find(idx => idx.name.IndexOf( skillname[0].ToString().ToLower()) > 0);
        Sprite sprite2 = li.Find(idx => idx.name.IndexOf(skillname[1].ToString().ToLower()) > 0);
        Sprite sprite3 = li.Find(idx => idx.name.IndexOf(skillname[2].ToString().ToLower()) > 0);

        imgSlots[0].overrideSprite = sprite1 != null ? sprite1 : noneSelected;
        imgSlots[1].overrideSprite = sprite2 != null ? sprite2 : noneSelected;
        imgSlots[2].overrideSprite = sprite3 != null ? sprite3 : noneSelected;
    }

    /// <summary>
    /// Fires skill _idx only when PlayerCtrl allows it and the button's sibling Cool object reports
    /// state 2. The cooldown display starts with that skill's fCoolTime before the skill fires;
    /// otherwise the press does nothing here.
    /// </summary>
    public void CoolDown(int _idx)
    {
        GameObject CoolTimeObj = skillbuttons[_idx].transform.parent.transform.Find("Cool").gameObject;
        if (Player.GetComponent<PlayerCtrl>().IsFirable(_idx, 0) && CoolTimeObj.GetComponent<SkillCooltime>().nState == 2)
        {
            float skillCool = Player.GetComponent<PlayerCtrl>().Skills[_idx].fCoolTime;
            CoolTimeObj.GetComponent<SkillCooltime>().CoolDown(skillCool);
            Player.GetComponent<PlayerCtrl>().SkillFire(_idx, 0);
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
    /// Counts play time from zero and shows it as mm:ss. For example, 125.7 s gives minute 2.095
    /// and second 5.7, printed "02:05". The loop never ends by itself.
    /// </summary>
    IEnumerator TotalTimerInStage()
    {
        fStagePlayTime = 0;
        while (true)
        {
            yield return null;
            fStagePlayTime += Time.deltaTime;
            float minute = fStagePlayTime / 60.0f;
            float second = fStagePlayTime % 60.0f;
            txtTotalTimer.text = string.Format("{0:00}:{1:00}", (int)minute, (int)second);
        }
    }

    /// <summary>
    /// Per-frame HUD sync from AppData and the player's PlayerCtrl. It also freezes the player
    /// while in STATE_GETTING, and it ends itself after calling Failed once HP reaches zero.
    /// </summary>
    IEnumerator RefleshPlayerInfo()
    {
        
        while ( true )
        {
            if (Player != null)
            {
                PlayerCtrl info = Player.GetComponent<PlayerCtrl>();
                PlayerCtrl.PlayerInfo playerInfo = Player.GetComponent<PlayerCtrl>().info;

                // Remaining shots are the maximum minus those used. With a maximum of 10 and 3
                // used, the label reads "7/10" and the gauge fills to 0.7.
                int nbullettohave = (AppData.nMaxBasicAttackCount - AppData.nCurrentBasicAttackCount);
                txtCoin.text = string.Format("{0}", AppData.nGoldInStage);
                txtRoon.text = string.Format("{0}", AppData.nLoonInStage);
                txtBullet.text = string.Format("{0}/{1}", nbullettohave, AppData.nMaxBasicAttackCount);
                imgBulletGage.fillAmount = ((float)nbullettohave / (float)AppData.nMaxBasicAttackCount);
                Check_Reload.SetActive(info.IsReload_AllBullet());


                #region GageFormat
                // The HP bar is the H child of objHPGage, scaled on x by the HP ratio; for
                // example, 300 of 1000 gives 0.3.
                GameObject gageObj = objHPGage.transform.Find("H").gameObject;
                Vector2 scaleGage = (Vector2)gageObj.transform.localScale;
                scaleGage.x = playerInfo.fHP / playerInfo.fMaxHP;
                txtHP.text = string.Format("{0:N0}/{1:N0}", playerInfo.fHP, playerInfo.fMaxHP);
                gageObj.transform.localScale = scaleGage;

                // At or below 30% HP the low-HP effect starts once, after the short hit flash is
                // stopped, because both drive the same imgHit tween. AreYouOk clears procEmergency
                // itself when HP climbs above 30%.
                if (scaleGage.x <= 0.3f && procEmergency == null)
                {
                    if (procHit != null)
                        StopCoroutine(procHit);
                    procEmergency = StartCoroutine(AreYouOk());
                }
                else if (scaleGage.x <= 0.0f && procEmergency != null)
                {
                    StopCoroutine(procEmergency);
                }


                // One objMPGage child per MP point up to nMaxMP: children below the current nMP
                // are shown and the rest hidden, so objMPGage needs at least nMaxMP children.
                for (int i = 0; i < playerInfo.nMaxMP; i++)
                {
                    
                    if (i < playerInfo.nMP)
                        objMPGage.transform.GetChild(i).gameObject.SetActive(true);
                    else if(i >= playerInfo.nMP)
                        objMPGage.transform.GetChild(i).gameObject.SetActive(false);
                }

                if (playerInfo.bAtt)
                    IsFirstAtt();

                // In STATE_GETTING the player can't move or attack and the animator is paused.
                // Every other frame restores the default run speed and re-enables the animator.
                if (playerInfo.nState == (int)PlayerCtrl.eState.STATE_GETTING)
                {
                    playerInfo.bMove = false;
                    playerInfo.bAtt = false;
                    playerInfo.fRunSpeed = 0.0f;
                    Player.GetComponent<Animator>().enabled = false;
                }
                else
                {
                    playerInfo.fRunSpeed = playerInfo.fDefaultModeSpeed;
                    Player.GetComponent<Animator>().enabled = true;
                }

                #endregion

                // Death is handled once: Failed runs and the loop exits, so the HUD stops updating
                // from here on.
                if (playerInfo.fHP <= 0)
                {
                    Failed();
                    break;
                }
            }
            yield return null;
        }
       
    }
    /// <summary>
    /// Recenters the camera on the player, then hands the player to PlayerDieAnim.
    /// </summary>
    void Failed()
    {
        CamReset();
        this.PlayerDieAnim.GetComponent<PlayerDieAnim>().Init(Player);
    }
    /// <summary>
    /// CamPosModulate adjusts pos by reference from the player position; the zoom then resets to
    /// orthographic size 5.
    /// </summary>
    void CamReset()
    {
        Vector3 pos = Camera.main.transform.position;
        Camera.main.GetComponent<CamCtrl>().CamPosModulate(ref pos, Player.transform.position);

        Camera.main.transform.position = pos;
        Camera.main.orthographicSize = 5.0f;
    }
    /// <summary>
    /// Blink button handler. Its cooldown comes from info.fBlinkCooltime rather than a Skills
    /// entry. If the blink can't fire or the Cool display isn't in state 2, a cooldown sound plays
    /// instead.
    /// </summary>
    public void OnBlinkCoolTimer()
    {
        GameObject CoolTimeObj = null;
        CoolTimeObj = skillbuttons[3].transform.parent.transform.Find("Cool").gameObject;

        if (Player.GetComponent<PlayerCtrl>().IsFirable(3, AppData.nCurrentSkillPreset) && CoolTimeObj.GetComponent<SkillCooltime>().nState == 2)
        {
            float fCool = 0;
            fCool = (float)Player.GetComponent<PlayerCtrl>().info.fBlinkCooltime;
            CoolTimeObj.GetComponent<SkillCooltime>().CoolDown(fCool);
            Player.GetComponent<PlayerCtrl>().SkillFire(3, 0);
        }
        else
        {
            SoundManager.Instance.Play("sfx_stage_cooltime_01");
        }
    }

    /// <summary>
    /// The tween's enabled flag serves as a busy marker, so a hit during a running flash or the
    /// low-HP pulse starts nothing new.
    /// </summary>
    public void OnHitUIAnim()
    {
        if( !imgHit.GetComponent<UITweenColor>().enabled)
            procHit = StartCoroutine(HitUIProc());
    }
    public void OnMobDieUIAnim()
    {
        if (!imgDie.GetComponent<UITweenColor>().enabled)
            procDie = StartCoroutine(MobDieUIProc());
    }

    /// <summary>
    /// 0.1 s fade from white to transparent. After twice that duration the tween is disabled, the
    /// image is left fully transparent and procDie is cleared.
    /// </summary>
    IEnumerator MobDieUIProc()
    {
        UITweenColor col = imgDie.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.white;
        col.endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        col.Restart();

        yield return new WaitForSeconds(col.duration * 2.0f);
        col.enabled = false;
        Color c = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        imgDie.color = c;

        procDie = null;
    }
    /// <summary>
    /// Same pattern as MobDieUIProc, using red on imgHit, and it clears procHit at the end.
    /// </summary>
    IEnumerator HitUIProc()
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 0.1f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        col.Restart();

        yield return new WaitForSeconds(col.duration * 2.0f);
        col.enabled = false;
        Color c = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        imgHit.color = c;

        procHit = null;
    }

    /// <summary>
    /// Low-HP warning: a 1 s red tween on imgHit plus a looping heartbeat, held until HP/MaxHP
    /// rises above 0.3. For example, 250/1000 keeps it going while 310/1000 ends it; clearing
    /// procEmergency lets RefleshPlayerInfo start it again later.
    /// </summary>
    IEnumerator AreYouOk()
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        col.duration = 1.0f;
        col.enabled = true;
        col.startColor = Color.red;
        col.endColor = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        col.Restart();

        SoundManager.Instance.Loop("sfx_character_heartbeat_01", true);
        SoundManager.Instance.Play("sfx_character_heartbeat_01");
        while (true)
        {
            yield return null;
            if ((float)Player.GetComponent<PlayerCtrl>().info.fHP / (float)Player.GetComponent<PlayerCtrl>().info.fMaxHP > 0.3f)
                break;
        }
        SoundManager.Instance.Loop("sfx_character_heartbeat_01", false);
        SoundManager.Instance.Stop("sfx_character_heartbeat_01");
        col.enabled = false;
        Color c = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        imgHit.color = c;

        procEmergency = null;
    }

    public void WarringGlow(float _timer)
    {
        StartCoroutine(WarringGlowProc(_timer));
    }

    /// <summary>
    /// Stretches the red tween to three times its current duration for _timer seconds, then puts
    /// the old duration back and clears the color.
    /// </summary>
    IEnumerator WarringGlowProc(float _timer)
    {
        UITweenColor col = imgHit.GetComponent<UITweenColor>();
        float orid = col.duration;

        col.enabled = true;
        col.duration = orid * 3.0f;
        col.startColor = Color.red;
        col.endColor = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        col.Restart();

        yield return new WaitForSeconds(_timer);
        col.enabled = false;
        col.duration = orid;
        Color c = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        imgHit.color = c;
    }

    /// <summary>
    /// The minimap starts expanded. Each press toggles between two fixed positions and turns the
    /// arrow 180 degrees while collapsed.
    /// </summary>
    private bool bMinimap = true;
    public void OnBtnMiniMap()
    {
        bMinimap = !bMinimap;
        GameObject go = minimap_s.transform.Find("Cover").Find("arr").gameObject;
        if (bMinimap)
        {
            minimap_s.transform.localPosition = new Vector3(-7.22f, 2.46f, 100.0f);
            go.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
            btnMini.GetComponent<RectTransform>().anchoredPosition = new Vector2(217.7f, 174.7001f);
        }
        else
        {
            minimap_s.transform.localPosition = new Vector3(-9.83f, 2.46f, 100.0f);
            go.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
            btnMini.GetComponent<RectTransform>().anchoredPosition = new Vector2(32.3f, 174.7001f);
        }
    }

    /// <summary>
    /// Each tracker prefab is parented to the minimap board and told which object to follow and
    /// which board to map onto. The three Add methods differ only in the prefab they load.
    /// </summary>
    public void AddMiniPlayer(GameObject _player)
    {
        GameObject board = minimap_s;
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Minimap/MiniPlayer_S"), board.transform);
        go.GetComponent<MiniMapTracker_S>().Target = _player;
        go.GetComponent<MiniMapTracker_S>().Board = board;
    }

    public void AddMiniMob(GameObject _mob)
    {
        GameObject board = minimap_s;
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Minimap/MiniMob_S"), board.transform);
        go.GetComponent<MiniMapTracker_S>().Target = _mob;
        go.GetComponent<MiniMapTracker_S>().Board = board;
    }

    public void AddMiniBoss(GameObject _boss)
    {
        GameObject board = minimap_s;
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Minimap/MiniBoss_S"), board.transform);
        go.GetComponent<MiniMapTracker_S>().Target = _boss;
        go.GetComponent<MiniMapTracker_S>().Board = board;
    }

    /// <summary>
    /// Replaces any running focus coroutine; the overlay stays shown until StopFocus hides it.
    /// </summary>
    public void SetFocusUI(Vector2 _offset, Vector2 _tiling)
    {
        if (procFocus != null)
            StopCoroutine(procFocus);
        procFocus = StartCoroutine(ProcSetFocusUI(_offset, _tiling));
    }
    /// <summary>
    /// The offset and tiling of the _Alpha texture choose the spotlighted area. All the work
    /// happens at once, and the coroutine ends without waiting.
    /// </summary>
    IEnumerator ProcSetFocusUI(Vector2 _offset, Vector2 _tiling)
    {
        Focus.SetActive(true);
        matFocus.SetTextureScale("_Alpha", _tiling);
        matFocus.SetTextureOffset("_Alpha", _offset);
        yield break;
    }

    /// <summary>
    /// A graphic with raycastTarget false no longer receives touches, which is how the tutorial
    /// restricts input to one control.
    /// </summary>
    public void LockTouch(int _idx)
    {
        liTouchable[_idx].raycastTarget = false;
    }
    public void UnLockTouch(int _idx)
    {
        liTouchable[_idx].raycastTarget = true;
    }
    /// <summary>
    /// Locks every graphic, then re-enables the one at _unlock; -1 leaves all of them locked.
    /// </summary>
    public void AllLock(int _unlock)
    {
        liTouchable.ForEach(gr => gr.raycastTarget = false);
        if (_unlock > -1)
            UnLockTouch(_unlock);
    }
    public void AllUnLock()
    {
        liTouchable.ForEach(gr => gr.raycastTarget = true);
    }
    public void StopFocus()
    {
        if ( procFocus != null)
            StopCoroutine(procFocus);
        Focus.SetActive(false);
    }
    /// <summary>
    /// Called every frame the player attacks. During the attack lesson (state 2, with the kill
    /// watcher running) it removes the focus spotlight.
    /// </summary>
    public void IsFirstAtt()
    {
        if (procAttMob != null && nTutoState == 2)
        {
            StopFocus();
        }
    }

    #region test_config
    /// <summary>
    /// Set in order as the three skill buttons are pressed during the skill lesson; UsingSkills
    /// waits for all three.
    /// </summary>
    bool[] bSkills = new bool[3];
    /// <summary>
    /// Loadout saved in Start and written back by EndTuto.
    /// </summary>
    string strOri_Skill1 = "";
    string strOri_Skill2 = "";
    string strOri_Skill3 = "";
    int nOri_Cloth;
    int nOri_Weapon;
    int nOri_Pet;
    int nOri_Skil1;
    int nOri_Skil2;
    int nOri_Skil3;
    #endregion


    /// <summary>
    /// Advances the skill lesson only while UsingSkills is waiting, and only in the order 0, 1, 2;
    /// out-of-order or repeated presses change no flag. After skill 0, index 2 is unlocked, and
    /// after skill 1, index 3, each 1.5 s later with a new spotlight and pointer. After skill 2,
    /// everything stays locked.
    /// </summary>
    public void OnBtnSkill(int _idx)
    {
        if (procSkill != null)
        {
            if (_idx == 0 && !bSkills[0] && !bSkills[1] && !bSkills[2])
            {
                bSkills[_idx] = true;
                StopFocus();
                StopHere();
                StopBigMal();

                AllLock(-1);
                StartCoroutine(NextSkillUsing(LocalizedDiscription.GetDiscript("disc_Tuto_NextSkillTry"), 1.5f, new Vector2(-5.92f, -1.21f), new Vector2(8.0f, 4.5f), 2));
                StartCoroutine(NextHere(1.5f, new Vector2(262.0f, -81f), new Vector2(242.0f, -81f)));
            }
            else if (_idx == 1 && bSkills[0] && !bSkills[1] && !bSkills[2])
            {
                bSkills[_idx] = true;
                StopFocus();
                StopHere();
                StopBigMal();

                AllLock(-1);
                StartCoroutine(NextSkillUsing(LocalizedDiscription.GetDiscript("disc_Tuto_NextSkillTry"), 1.5f, new Vector2(-6.86f, -1.21f), new Vector2(8.0f, 4.5f), 3));
                StartCoroutine(NextHere(1.5f, new Vector2(414f, -81f), new Vector2(394f, -81f)));
            }
            else if (_idx == 2 && bSkills[0] && bSkills[1] && !bSkills[2])
            {
                bSkills[_idx] = true;
                StopFocus();
                StopHere();
                StopBigMal();

                AllLock(-1);
            }
        }
    }

    /// <summary>
    /// Shows the bubble text, then after _delay moves the spotlight, shows the big hint and unlocks
    /// liTouchable[_idx].
    /// </summary>
    IEnumerator NextSkillUsing(string _mal, float _delay, Vector2 _offset, Vector2 _tiling, int _idx)
    {
        procMal = StartCoroutine(WaveMal(_mal));
        yield return new WaitForSeconds(_delay);
        SetFocusUI(_offset, _tiling);
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_WhereSkill"));
            UnLockTouch(_idx);
    }

    /// <summary>
    /// Delayed by the same time as NextSkillUsing, so the pointer appears together with the
    /// spotlight.
    /// </summary>
    IEnumerator NextHere(float _delay, Vector2 _start, Vector2 _end)
    {
        yield return new WaitForSeconds(_delay);
        HereTouch(_start, _end);
    }

    /// <summary>
    /// Opening step: plays 1 s of intro music, hides the loading image, stops the player and locks
    /// all input. The first-move bubble then stays up until fDist becomes non-zero. After 1.5 s,
    /// index 5 is unlocked and ProcCheckMove starts measuring the distance that releases that
    /// bubble.
    /// </summary>
    IEnumerator TutorialAnim_First()
    {
        nTutoState = 1;
        SoundManager.Instance.Play("bgm_tutorial_front_illust_01");
        yield return new WaitForSeconds(1.0f);
        GameObject.Find("Canvas").transform.Find("SafeArea").Find("imgLoading").gameObject.SetActive(false);
        nTutoState = 2;

        Player.GetComponent<PlayerCtrl>().info.bMove = false;
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = Player.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
        Player.GetComponent<PlayerCtrl>().info.nState = 0;
        AllLock(-1);

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_FirstMove"), 1.5f, () => 
        {
            return fDist != 0;
        }));
        yield return new WaitForSeconds(1.5f);

        UnLockTouch(5);
        procCheckMoveDist = StartCoroutine(ProcCheckMove());
    }

    /// <summary>
    /// Handles checked by IsFirstAtt and the blink button listener to tell which lesson is live.
    /// </summary>
    Coroutine procAttMob = null;
    Coroutine procDash = null;
    bool bDash = false;

    /// <summary>
    /// Skip path. It disables both pads, keeps the tutorial UI hidden every frame until the scene
    /// changes and marks the tutorial skipped unless nTutoState is 4. It then faces the player down
    /// at the origin and ends the tutorial.
    /// </summary>
    void GoQuestion()
    {
        pad.enabled = false;
        pad_att.enabled = false;
        procAllCancelOrDontActions = StartCoroutine(ProcAllCancelOrDontActions());
        if( nTutoState != 4)
            AppData.bTutorialSkip = true;
        Player.GetComponent<PlayerCtrl>().info.bMove = false;
        Player.GetComponent<PlayerCtrl>().info.vDir = Vector2.down;
        Player.GetComponent<PlayerCtrl>().info.vMoveDir = Vector2.down;
        Player.transform.position = Vector3.zero;
        Player.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
        btnSkip.gameObject.SetActive(false);

        EndTuto();
    }

    /// <summary>
    /// Restores the loadout saved in Start, sets AppData.strNextScene to "roby" and the previous
    /// mode to tutorial, stops the tutorial music and loads the "loading" scene asynchronously.
    /// </summary>
    public void EndTuto()
    {
        AppData.nCloth = nOri_Cloth;
        AppData.nWeapon = nOri_Weapon;
        AppData.nPet = nOri_Pet;
        AppData.SetSkillState("FireExplosion", nOri_Skil1);
        AppData.SetSkillState("FrostField", nOri_Skil2);
        AppData.SetSkillState("ElectricBlast", nOri_Skil3);
        AppData.strSkillSlot1 = strOri_Skill1;
        AppData.strSkillSlot2 = strOri_Skill2;
        AppData.strSkillSlot3 = strOri_Skill3;

        AppData.strNextScene = "roby";
        AppData.ePrevMainMode = AppData.MAIN_MODE.Main_Tutorial;

        SoundManager.Instance.Stop("bgm_tutorial_front_illust_01");
        SceneManager.LoadSceneAsync("loading");
    }

    /// <summary>
    /// Hides the bubble, loading image, text, pointer, focus and big hint both before and after
    /// each yielded frame, so anything another coroutine turns back on is hidden again. It never
    /// ends by itself.
    /// </summary>
    IEnumerator ProcAllCancelOrDontActions()
    {
        GameObject img = GameObject.Find("Canvas").transform.Find("SafeArea").Find("imgLoading").gameObject;
        UIColorAction actimg = img.GetComponent<UIColorAction>();
        UITypewritterAction actWritter = txtDiscript.gameObject.GetComponent<UITypewritterAction>();
        UIPositionAction actPos = Here.GetComponent<UIPositionAction>();

        while (true)
        {
            mal.SetActive(false);
            actimg.Stop();
            img.SetActive(false);
            actWritter.Stop();
            txtDiscript.gameObject.SetActive(false);
            actPos.Stop();
            Here.SetActive(false);
            StopFocus();
            BigTutoDisc.SetActive(false);

            yield return null;

            mal.SetActive(false);
            actimg.Stop();
            img.SetActive(false);
            actWritter.Stop();
            txtDiscript.gameObject.SetActive(false);
            actPos.Stop();
            Here.SetActive(false);
            StopFocus();
            BigTutoDisc.SetActive(false);
        }
    }

    /// <summary>
    /// Large hint text, shown until StopBigMal hides it.
    /// </summary>
    public void BigMal(string _mal)
    {
        BigTutoDisc.SetActive(true);
        BigTutoDisc.GetComponent<Text>().text = _mal;
    }
    public void StopBigMal()
    {
        BigTutoDisc.SetActive(false);
    }
    /// <summary>
    /// Places the pointer at _start and plays its UIPositionAction between _start and _end. In
    /// every call made here the two points are 20 units apart on x.
    /// </summary>
    void HereTouch(Vector2 _start, Vector2 _end)
    {
        Here.SetActive(true);
        Here.GetComponent<RectTransform>().anchoredPosition = _start;
        Here.GetComponent<UIPositionAction>().Start = (Vector3)_start;
        Here.GetComponent<UIPositionAction>().End = (Vector3)_end;
        Here.GetComponent<UIPositionAction>().Play(true);
    }

    public void StopHere()
    {
        Here.GetComponent<UIPositionAction>().Stop();
        Here.SetActive(false);
    }

    #region phase
    /// <summary>
    /// Waits until the goblin's HP is zero or below, shows praise, and 1.5 s later clears
    /// procAttMob so IsFirstAtt stops acting. It then runs the blink lesson: bubble, spotlight,
    /// pointer and hint, and unlocking index 4 before starting the dash watcher.
    /// </summary>
    IEnumerator KillTempMob(GameObject _mob)
    {
        yield return new WaitUntil(() => _mob.GetComponent<MonsterBase>().info.fHP <= 0);
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Easy"), 1.5f));
        StopHere();
        StopBigMal();
        AllLock(-1);
        yield return new WaitForSeconds(1.5f);
        procAttMob = null;

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Blink"), 1.5f));
        yield return new WaitForSeconds(1.5f);

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_HowBlink1"), 1.5f));
        SetFocusUI(new Vector2(-8.85f, -0.1f), new Vector2(12.0f, 7.0f));
        HereTouch(new Vector2(252.0f, -295f), new Vector2(232.0f, -295f));
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_HowBlink2"));
        UnLockTouch(4);

        procDash = StartCoroutine(Daaaaaaaaaash());
    }

    /// <summary>
    /// Waits for bDash from the blink button listener, locks input and talks through skills. It
    /// opens the skill lesson by starting UsingSkills, which is what makes OnBtnSkill active, and
    /// by unlocking index 1.
    /// </summary>
    IEnumerator Daaaaaaaaaash()
    {
        yield return new WaitUntil(() => bDash);
        StopFocus();
        StopHere();
        AllLock(-1);
        procDash = null;

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_CheckBlink"), 1.5f));
        StopBigMal();
        yield return new WaitForSeconds(1.5f);

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Skill"), 1.5f));
        yield return new WaitForSeconds(1.5f);

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_SkillTry"), 1.5f));
        procSkill = StartCoroutine(UsingSkills());
        SetFocusUI(new Vector2(-5.39f, -0.68f), new Vector2(8.0f, 4.5f));
        HereTouch(new Vector2(180f, -170f), new Vector2(160f, -170f));
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_WhereSkill"));
        UnLockTouch(1);
    }

    /// <summary>
    /// After all three skills: shows praise, then spotlights the minimap and the HP/MP area for 3 s
    /// each, unlocks all input and ends the tutorial.
    /// </summary>
    IEnumerator UsingSkills()
    {
        yield return new WaitUntil(() => bSkills[0] && bSkills[1] && bSkills[2]);
        procSkill = null;
        AllLock(-1);

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AllTry"), 1.5f));
        yield return new WaitForSeconds(1.5f);
        StopBigMal();

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_Minimap1"), 3.0f));
        SetFocusUI(new Vector2(0.16f, -1.63f), new Vector2(4.0f, 3.0f));
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_Minimap2"));
        yield return new WaitForSeconds(3.0f);
        StopFocus();
        StopBigMal();

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_HPMP1"), 3.0f));
        SetFocusUI(new Vector2(-0.5f, 0.16f), new Vector2(2.0f, 6.0f));
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_HPMP2"));
        yield return new WaitForSeconds(3.0f);
        StopFocus();
        StopBigMal();

        AllUnLock();

        EndTuto();
    }
    #endregion

    /// <summary>
    /// ProcCheckMove measures straight-line distance from where it started. The move lesson ends at
    /// 3 units, and any non-zero fDist releases the first bubble.
    /// </summary>
    Vector2 vCheckStartPos = Vector2.zero;
    float fDist = 0.0f;
    float fMaxDist = 3.0f;
    /// <summary>
    /// Checked every frame; for example, moving from (0,0) to (2.4,1.8) gives a distance of 3.0 and
    /// ends the wait. It then introduces the goblin and opens the attack lesson by unlocking index
    /// 0.
    /// </summary>
    IEnumerator ProcCheckMove()
    {
        vCheckStartPos = (Vector2)Player.transform.position;
        while (fDist < fMaxDist)
        {
            yield return null;
            fDist = Vector2.Distance(vCheckStartPos, (Vector2)Player.transform.position);
        }
        procCheckMoveDist = null;

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_CheckMove"), 1.5f));
        AllLock(-1);

        yield return new WaitForSeconds(1.5f);

        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_ThereGBL"), 1.5f));
        StartCoroutine(SommonGBL());
        yield return new WaitForSeconds(1.5f);

        
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_HowAttack1"), 1.5f));
        yield return new WaitForSeconds(1.5f);

        
        procMal = StartCoroutine(WaveMal(LocalizedDiscription.GetDiscript("disc_Tuto_AttackTry"), 1.5f));
        SetFocusUI(new Vector2(-4.63f, -0.21f), new Vector2(6.0f, 3.3f));
        HereTouch(new Vector2(330.0f, -218f), new Vector2(310f, -218f));
        BigMal(LocalizedDiscription.GetDiscript("disc_Tuto_HowAttack2"));
        UnLockTouch(0);
    }

    /// <summary>
    /// Spawns the practice goblin 2 s in, at (5, 0.25, 0), with no attack and max HP of five times
    /// the player's attack; for example, attack 20 gives 100 HP. LoadData must be set before Init,
    /// and the kill watcher starts 1 s later.
    /// </summary>
    IEnumerator SommonGBL()
    {
        yield return new WaitForSeconds(2.0f);
        GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/Monsters/GoblinWrr"));
        MonsterBase.InfoFromEditor imsi = new MonsterBase.InfoFromEditor();
        imsi.bDirty = true;
        imsi.fAtt = 0;
        imsi.fMaxHP = (Player.GetComponent<PlayerCtrl>().info.fAtt * 5);
        imsi.fMoveSpeed = 1.0f;
        go.transform.position = new Vector3(5, 0.25f, 0);
        go.GetComponent<GoblinWrrCtrl>().LoadData = imsi;
        go.GetComponent<GoblinWrrCtrl>().Init();

        yield return new WaitForSeconds(1.0f);
        procAttMob = StartCoroutine(KillTempMob(go));
    }

    /// <summary>
    /// Shows the shared bubble 1.5 units above the player, facing the same way as the camera, for
    /// _during seconds or until _check returns true, then hides it. Starting a new one doesn't stop
    /// an earlier one, so whichever finishes first hides the bubble.
    /// </summary>
    IEnumerator WaveMal(string _mal, float _during = 1.5f, System.Func<bool> _check = null)
    {
        mal.SetActive(true);
        mal.transform.position = Player.transform.position + new Vector3(0, 1.5f, 0);
        mal.transform.rotation = Camera.main.transform.rotation;

        mal.transform.Find("tolk_s").Find("Text").gameObject.GetComponent<Text>().text = _mal;

        if( _check == null)
            yield return new WaitForSeconds(_during);
        else
            yield return new WaitUntil(_check);

        mal.SetActive(false);
    }

    /// <summary>
    /// Sets the action to fade from opaque white to transparent over 1 s and starts it; the
    /// coroutine itself returns after one frame.
    /// </summary>
    IEnumerator FlashDown(UIColorAction actFlash)
    {
        actFlash.Start = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        actFlash.End = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        actFlash.During = 1.0f;
        actFlash.Play(true);

        yield return null;
    }
}
