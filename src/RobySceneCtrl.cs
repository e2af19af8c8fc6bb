/*
 * Runs the lobby scene. Start sets the lobby mode flags, shows a random scrolling tip, calls Init
 * and may ask the player to rate the app. Init calls AfterLoad, which fills the box, drop and
 * monster pools, creates the player and starts a per-frame refresh of currency text and badges; it
 * then calls JupJup, which scatters pooled boxes and paired monster/drop objects across the spawn
 * rectangle. Freed monsters and boxes come back through five-second revive coroutines. The lobby
 * box links a rewarded video, a random reward roll and a close callback that frees the boxes and
 * schedules a respawn. The remaining methods are button handlers that open popups, go to other
 * scenes through the loading scene, or save on pause and quit.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Navigation4Tilemap;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UserInventory;
using static UserInventory.Inventory;

/// <summary>
/// Most public fields are scene references set in the inspector; the pools and the spawn settings
/// are read by JupJup and the revive coroutines.
/// </summary>
public class RobySceneCtrl : MonoBehaviour
{
    public Text txtCoin;
    public Text txtRuby;
    public Text txtWBRank;

    public Button btnStatus;

    /// <summary>
    /// RefleshPlayerInfo sets these badges every frame: postcheck while any post is unreceived,
    /// archcheck while any archive tab has content in state 1.
    /// </summary>
    public GameObject postcheck, archcheck;
    public GameObject CautionServer;
    public GameObject Player;
    public GameObject postbox;
    public GameObject HelpClosePopup;

    public GameObject DailyBtn;
    public GameObject SDailyBtn;
    public GameObject EventBtn;
    public GameObject PackBtn;
    public GameObject LobbyBoxArea;
    public GameObject LobbyBox_Gage;
    public GameObject LobbyBox_Glow;
    public GameObject btnHelpClose;
    /// <summary>
    /// ShowGuids and HideGuids switch these tutorial guides on and off together with btnHelpClose.
    /// </summary>
    public GameObject[] Guids;

    Material matFocus;

    /// <summary>
    /// Static, so the flag outlives a scene reload; Start reads it and clears it, so each time it
    /// is set true gives one chance of the rate prompt.
    /// </summary>
    public static bool    IsShowRate { get; set; }

    public Text txtTemp, txtTip;

    int nTutoDiscIdx;
    Action[] actTutoDisc;

    /// <summary>
    /// Built once, on the first OnLobbyBoxArea call that reaches the threshold; it loops a yoyo
    /// scale to 1.3 every 0.4 s and is later restarted or paused, not rebuilt.
    /// </summary>
    Tweener lobbyBoxScale;

    /// <summary>
    /// OnBtnStart_Infinity divides the cleared-stage index by this to get a level; index 23 gives
    /// 23 / 10 + 1 = 3.
    /// </summary>
    public const int MAX_VIDEO_COUNT = 10;

    /// <summary>
    /// nMaxMobCount sizes both the monster pool and the drop pool, so each monster index has a
    /// matching drop index in JupJup.
    /// </summary>
    public int nMaxBoxCount = 10;
    public int nMaxMobCount = 10;
    /// <summary>
    /// Float Random.Range includes both ends, so spawns fall in x from -6 to 6 and y from -5 to 5
    /// unless the inspector changes the ranges.
    /// </summary>
    public Vector2 vSpawnRangeX = new Vector2(-6.0f, 6.0f);
    public Vector2 vSpawnRangeY = new Vector2(-5.0f, 5.0f);

    /// <summary>
    /// LockTouch and UnLockTouch index this list directly; an index outside it throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public List<Button> liTouchable = new List<Button>();

    public ObjectPool boxs = new ObjectPool();
    public ObjectPool drops = new ObjectPool();
    public ObjectPool mobs = new ObjectPool();

    private void Start()
    {
        SoundManager.Instance.Play("bgm_lobi_01");

        // The offline flag and the lobby mode and state are set before Init, so the setup below
        // runs with the lobby state already in place.
        CautionServer.SetActive(false);
        AppData.bNetMode = false;
        AppData.eMainMode = AppData.MAIN_MODE.Main_Lobby;
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;

        GetTip();
        if (txtTip != null)
        {
            txtTip.gameObject.GetComponent<UIPositionAction>().Play();
        }

        // On any non-release server the event button's parent is hidden and both scale actions
        // stop; AfterLoad plays the event pulse only on release.
        if (LocalizedDiscription.eServerType != LocalizedDiscription.SERVER_TYPE.RELEASE)
        {
            EventBtn.transform.parent.gameObject.GetComponent<UIScaleAction>().Stop();
            EventBtn.GetComponent<UIScaleAction>().Stop();
            EventBtn.transform.parent.gameObject.SetActive(false);
        }
        LobbyBoxArea.SetActive(false);

        Init();
        StartCoroutine(AutoSaver());

        //Post App-Store

        if (IsShowRate)
        {
            // The flag is cleared before the prefs check, so even a player who already rated
            // consumes this request.
            IsShowRate = false;

            // complete stores "RateAppstore" as true, so after one finished rating the prompt
            // never shows again.
            if (ObscuredPrefs.GetBool("RateAppstore"))
            {
                return;
            }

            // UseRate comes from the remote "rrr" info; 2 picks the texts that also grant rubies,
            // any other number picks the texts without a reward; int.Parse throws on text that is
            // not a number.
            int UseRate = int.Parse(MELNETO.instance.getJsonInfo("rrr"));
            // complete is passed to appraise and runs after it; it marks the app as rated and
            // shows a message whose confirm adds nRateAwardRuby only when UseRate is 2.
            Action complete = delegate {
                ObscuredPrefs.SetBool("RateAppstore", true);
                IsShowRate = false;

                string preDisc = (UseRate == 2) ? "disc_Appstore_Rate" : "disc_Appstore_Rate1";
                string str = LocalizedDiscription.GetDiscript(preDisc);
                MessagePopup.instance.ShowMsg(str,
                () =>
                {
                    if (UseRate == 2)
                    {
                        AppData.nRuby += AppData.nRateAwardRuby;
                    }
                }, null, true);
            };

            string prediscup = (UseRate == 2) ? "disc_Goto_Appstore_Rate" : "disc_Goto_Appstore_Rate1";
            string strup = LocalizedDiscription.GetDiscript(prediscup);
            // Only confirming this first question calls appraise, so declining leaves
            // "RateAppstore" unset.
            MessagePopup.instance.ShowMsg(strup,
            () =>
            {
                MELNETO.instance.appraise(complete);

            }, null, false);
        }
    }

    /// <summary>
    /// Shows the login popups in a fixed order: the special daily check, then the normal attendance
    /// check, each awaited until its popup reports nState 2, then offline gold if the player came
    /// from the title.
    /// </summary>
    private IEnumerator ProcPopups()
    {
        DateTime now = GameTime.Now;

        int SpclCount = ObscuredPrefs.GetInt("SpecialDayCount");

        // After seven special days have been counted the special daily button's parent stays
        // hidden.
        SDailyBtn.transform.parent.gameObject.SetActive(SpclCount < 7);

        //출석 체크 부분
        if (AppData.DailyView_Once.Equals(DateTime.MinValue) || now.Day != AppData.DailyView_Once.Day)
        {
            // Entered when DailyView_Once is unset or its day-of-month differs from today; it is
            // reset to MinValue here.
            AppData.DailyView_Once = DateTime.MinValue;

            // DateTime.Parse throws on unparsable text; the MinValue date string marks a special
            // daily that has not started, which OnBtnSpecialDailyCheck checks for.
            DateTime sstd = DateTime.Parse(AppData.strSpecialDailyStartDate);

            TimeSpan stmd = now - sstd;
            DateTime stock = DateTime.MinValue;
            // Entered when the start date is MinValue or when some time has passed since it and
            // fewer than seven days are counted; the count is raised before the popup, so 6
            // becomes 7 and the button is hidden on the next run. Otherwise nState is forced to 2
            // so the wait below passes at once.
            if (stock.Equals(sstd) || (stmd.TotalDays > 0 && SpclCount < 7))
            {
                //첫시작 || 7일 다 채웠는데, 접근은 가능할때[그날 접속했을 시, 다음날 부터 접근가능]
                ObscuredPrefs.SetInt("SpecialDayCount", ++SpclCount);
                OnBtnSpecialDailyCheck();
            }
            else
            {
                SpecialDateCheckPopup.instance.nState = 2;
            }
            // The normal attendance popup must not open until the special one has closed.
            yield return new WaitUntil(() => SpecialDateCheckPopup.instance.nState == 2);

            OnDateCheck();
            yield return new WaitUntil(() => DateCheckPopup.instance.nState == 2);
        }
        // Offline gold is paid only on arrival from the title, not after other scenes.
        if (AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Tittle)
        {
            CheckOfflineGold();
        }
    }

    /// <summary>
    /// Opens the box area with the glow and gauge reset; the text and the pulse depend on the
    /// stored video count, and a dispose timer of AWARD_TIME seconds starts on each open.
    /// </summary>
    public void OnLobbyBoxArea()
    {
        LobbyBoxArea.SetActive(true);
        LobbyBox_Glow.GetComponent<UIColorAction>().ReSet();
        LobbyBox_Gage.GetComponent<Image>().fillAmount = 0;

        Text txt_Discription = LobbyBoxArea.transform.Find("BoxText").GetComponent<Text>();
        // From 9 stored videos up, the get button pulses and the second title text shows; below
        // that any running pulse is paused.
        if (ObscuredPrefs.GetInt("LobbyBoxVideoCount") >= 9)
        {
            if (lobbyBoxScale == null)
            {
                Transform str = LobbyBoxArea.transform.Find("btnLobbyBoxGet");
                lobbyBoxScale = str.DOScale(1.3f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            }
            lobbyBoxScale.Restart(true);
            txt_Discription.text = LocalizedDiscription.GetDiscript("disc_OpenLobbyBox_Title2");
        }
        else
        {
            if (lobbyBoxScale != null && lobbyBoxScale.IsPlaying())
            {
                lobbyBoxScale.Pause();
            }
            txt_Discription.text = LocalizedDiscription.GetDiscript("disc_OpenLobbyBox_Title");
        }

        // The timer closes the area only if no unlock has started by then.
        StartCoroutine(AutoLobbyBoxDispose());
    }

    /// <summary>
    /// Stops any pending reward roll and clears its handle, which lets UnlockBox run again on the
    /// next open.
    /// </summary>
    public void OffLobbyBoxArea()
    {
        LobbyBoxArea.SetActive(false);

        if (procUnLockbox != null)
        {
            StopCoroutine(procUnLockbox);
        }

        procUnLockbox = null;
    }

    /// <summary>
    /// The handle guard allows one unlock per opening; the reward coroutine starts before the video
    /// and does not wait for it, while the video callback only raises LobbyBoxVideoCount and
    /// notifies the popup.
    /// </summary>
    public void UnlockBox()
    {
        if (procUnLockbox != null)
        {
            return;
        }

        procUnLockbox = StartCoroutine(ProcOnLobbyBox());

        Action rewardIf = () =>
        {
            int i = ObscuredPrefs.GetInt("LobbyBoxVideoCount");
            i++;
            ObscuredPrefs.SetInt("LobbyBoxVideoCount", i);
            LobbyBoxPopup.instance.OnVideoComplete();
        };

        PrileTor.instance.ShowVideo(rewardIf, null, "视频");
    }

    /// <summary>
    /// Non-null while an unlock is in progress; AutoLobbyBoxDispose and FuckingScaleBug read it,
    /// and OffLobbyBoxArea stops and clears it.
    /// </summary>
    Coroutine procUnLockbox;

    IEnumerator AutoLobbyBoxDispose()
    {
        // If nothing has been unlocked after AWARD_TIME (5) seconds, the boxes are freed as on
        // closing the popup, a respawn is scheduled and the area is closed.
        yield return new WaitForSeconds(AWARD_TIME);
        if (procUnLockbox == null)
        {
            boxs.AllFree();
            RobyBoxRevive();
            OffLobbyBoxArea();
        }
    }
    /// <summary>
    /// Plays the glow one second after the call.
    /// </summary>
    IEnumerator LobbyBoxEff()
    {
        yield return new WaitForSeconds(1f);
        LobbyBox_Glow.GetComponent<UIColorAction>().Play();
    }

    /// <summary>
    /// Starts the one-second gauge fill.
    /// </summary>
    public void FuckingAmount()
    {
        StartCoroutine(GageFill());
    }

    /// <summary>
    /// Fills the gauge from 0 to 1 over about one second of frame time, clamped at 1; at 60 fps
    /// that is about 60 frames between the loading sound and the open sound.
    /// </summary>
    IEnumerator GageFill()
    {
        float timer = 0;
        float mtimer = 1.0f;

        SoundManager.Instance.Play("sfx_box_loading_01");
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            LobbyBox_Gage.GetComponent<Image>().fillAmount = Mathf.Clamp01(timer);
        }
        SoundManager.Instance.Play("sfx_box_open_01");
    }

    /// <summary>
    /// The delayed glow starts only while no unlock is in progress.
    /// </summary>
    public void FuckingScaleBug()
    {
        if (procUnLockbox == null)
            StartCoroutine(LobbyBoxEff());
    }

    /// <summary>
    /// AutoLobbyBoxDispose waits this many seconds before closing an untouched box area.
    /// </summary>
    public const int AWARD_TIME = 5;

    /// <summary>
    /// Two seconds in, fills the popup's reward slots and sets its close callback. Integer
    /// Random.Range leaves out its upper bound, so gold is 100 to 499, gems 10 to 49, and slots 2
    /// and 3 get 1 or 2 each.
    /// </summary>
    IEnumerator ProcOnLobbyBox()
    {
        yield return new WaitForSeconds(2f);

        //골드 100 ~ 500
        LobbyBoxPopup.instance.nCodes[0] = ItemData.nCoinID;
        LobbyBoxPopup.instance.nCounts[0] = UnityEngine.Random.Range(100, 500);
        //젬 10 ~ 50
        LobbyBoxPopup.instance.nCodes[1] = ItemData.nRubyID;
        LobbyBoxPopup.instance.nCounts[1] = UnityEngine.Random.Range(10, 50);

        // Random.value lies in 0 to 1, so slot 2 is filled on about 70 % of rolls and slot 3 on
        // about 50 %.
        if (UnityEngine.Random.value <= 0.7f)
        {
            //가방 1~2
            LobbyBoxPopup.instance.nCodes[2] = ItemData.nLoonID;
            LobbyBoxPopup.instance.nCounts[2] = UnityEngine.Random.Range(1, 3);
        }

        if (UnityEngine.Random.value <= 0.5f)
        {
            //돌 1~2
            LobbyBoxPopup.instance.nCodes[3] = ItemData.nPetRStone;
            LobbyBoxPopup.instance.nCounts[3] = UnityEngine.Random.Range(1, 3);
        }

        // Closing the popup frees every box, schedules one respawn and closes the area, the same
        // as the unattended timeout does.
        LobbyBoxPopup.instance.actClose = () =>
        {
            boxs.AllFree();
            RobyBoxRevive();
            OffLobbyBoxArea();
        };

        LobbyBoxPopup.instance.Show();
    }


    /// <summary>
    /// AfterLoad calls this on arrival from the story; HelpClose hides the guides again through
    /// OffHelpClosePopup.
    /// </summary>
    public void ShowGuids()
    {
        btnHelpClose.SetActive(true);
        for(int i = 0; i < Guids.Length; i++)
        {
            Guids[i].SetActive(true);
        }
    }

    public void HideGuids()
    {
        btnHelpClose.SetActive(false);
        for (int i = 0; i < Guids.Length; i++)
        {
            Guids[i].SetActive(false);
        }
    }


    /// <summary>
    /// Pays 10 gold per whole minute since LastPlay_Time, limited so nCurrOffGoldCount stops at
    /// nMaxOffGoldCount. The first run only stores the current time, and a time that is not in the
    /// past pays nothing.
    /// </summary>
    public void CheckOfflineGold()
    {
        DateTime now = GameTime.Now;

        TimeSpan lastseconds = now - AppData.LastPlay_Time;

        if (AppData.LastPlay_Time.Equals(DateTime.MinValue))
        {
            AppData.SaveLastedTime(now);
            AppData.OnlySave();
            return;
        }

        //떙땡 2018-02-13 16:15:00 -> 음수이므로 실행안됨...
        if (lastseconds.TotalSeconds <= 0)
        {
            return;
        }

        // The cast applies before the multiply, so 14.9 minutes gives 14 * 10 = 140.
        int giveminuite = (int)lastseconds.TotalMinutes * 10;

        //맥스보상 값보다 클 때
        if (AppData.nCurrOffGoldCount + giveminuite >= AppData.nMaxOffGoldCount)
        {
            // Example: current 900, max 1000, 15 minutes away gives 150; 1050 reaches the cap, so
            // remain = 50 and fix = 100, the count becomes 1000 and ShowCoin gets (100, 50).
            int remain = AppData.nCurrOffGoldCount + giveminuite - AppData.nMaxOffGoldCount;
            int fix = giveminuite - remain;

            AppData.nCurrOffGoldCount += fix;
            OffCoinPopup.instance.ShowCoin(fix, remain);
        }
        else
        {
            AppData.nCurrOffGoldCount += giveminuite;
            OffCoinPopup.instance.ShowCoin(giveminuite, 0);
        }
    }

    IEnumerator AutoSaver()
    {
        while (true)
        {
            yield return new WaitForSeconds(30);
        }
    }


    //친구소환까지 구현되면 함수는 만들어 놨으니, 응용 가능 함
    public void DeletePlayer()
    {
        // The object is deactivated first because Destroy takes effect only at the end of the
        // frame.
        if (AppData.FindPlayer() != null)
        {
            GameObject pl = AppData.FindPlayer();
            pl.SetActive(false);
            UnityEngine.Object.Destroy(pl);
        }
    }

    /// <summary>
    /// The prefab name is the equipped cloth item's strName, or "basicCloth" when no item data
    /// exists; the player then starts at the origin and the camera is told to check it.
    /// </summary>
    public void CreatePlayer()
    {
        if (AppData.GetItemData(AppData.nCloth) != null)
        {
            Player = AppData.CreatePlayer(AppData.GetItemData(AppData.nCloth).strName, true);
        }
        else
        {
            Player = AppData.CreatePlayer("basicCloth", true);
        }
        Player.GetComponent<PlayerCtrl>().Init();
        Player.transform.position = Vector3.zero;
        Camera.main.GetComponent<CamCtrl>().CheckPlayer();
    }

 
    public void AfterLoad()
    {
        GameObject ST = GameObject.Find("Stones");
        GameObject MM = GameObject.Find("MemoryMap");
        

        // The pools must be built before JupJup allocates from them in Init.
        boxs.Init(nMaxBoxCount, Resources.Load<GameObject>("Prefabs/Box"));
        drops.Init(nMaxMobCount, Resources.Load<GameObject>("Prefabs/DropItem"));
        mobs.Init(nMaxMobCount, Resources.Load<GameObject>("Prefabs/RobyMonster"));

        // Loads the post box from its binary store; BeforeQuit saves it back.
        postbox.GetComponent<PostBox>().Load_Bin();

        CreatePlayer();
        // Runs every frame for the life of this component.
        StartCoroutine(RefleshPlayerInfo());

        //세계 보스 상위 %
        if (txtWBRank != null)
        {
            // Formats with one decimal, giving "TOP 100.0%".
            txtWBRank.text = string.Format("TOP {0:0.0}%", 100F);
        }


        // Stays hidden until RefleshPlayerInfo finds status points to spend.
        btnStatus.gameObject.SetActive(false);



        //튜토리얼 세팅
        HideGuids();

        // On arrival from the story it records the creation time, sends the welcome post with its
        // item string, saves and shows the guides; the login popups then wait for HelpClose
        // instead of running here.
        if (AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Story)
        {
            //튜토리얼 스탯포인트
            AppData.strCreateDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_WelcomeGame"), "9019+10/9002+3/");
            AppData.Save();

            ShowGuids();
           
        }


        //일일이벤트, 초특가, 이벤트 버튼들 효과 ON
        DailyBtn.GetComponent<UIRotateAction>().Play();
        // The event pulse starts only on the release server and only if the button is still
        // active.
        SDailyBtn.GetComponent<UIRotateAction>().Play();
        if (LocalizedDiscription.eServerType == LocalizedDiscription.SERVER_TYPE.RELEASE)
        {
            if (EventBtn.activeSelf)
                EventBtn.GetComponent<UIScaleAction>().Play();
        }

        PackBtn.GetComponent<UIRotateAction>().Play();

        AppData.CheckDailyPackage();

        // From the title the login popup sequence starts now.
        if (AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Tittle)
        {
            StartCoroutine(ProcPopups());
        }
    }



    /// <summary>
    /// AfterLoad must come first, because JupJup uses the pools and Player that it creates.
    /// </summary>
    public void Init()
    {
        AfterLoad();
        JupJup();
    }


    /// <summary>
    /// Frees all pools, then places every box and monster again. TargetBox ends up on the last box
    /// that was allocated.
    /// </summary>
    public void JupJup()
    {
        boxs.AllFree();
        drops.AllFree();
        mobs.AllFree();

        GameObject mapNodeParent = GameObject.Find("MemoryMap");
        mapNodeParent.GetComponent<Navigation4Tilemap.Navigation4Tilemap>().player = Player.transform;

        GameObject boxpf = null;
        for (int i = 0; i < nMaxBoxCount; i++)
        {
            boxpf = boxs.Alloc(i);
            if (boxpf)
            {
                boxpf.transform.position = new Vector3(
                    UnityEngine.Random.Range(vSpawnRangeX.x, vSpawnRangeX.y),
                    UnityEngine.Random.Range(vSpawnRangeY.x, vSpawnRangeY.y),
                    0f
                )
                ;

                Player.GetComponent<AutoPlayerInRoby>().TargetBox = boxpf;
            }
        }

        // Integer Random.Range gives 0 to Count - 1; the monster at that index gets nState 1 and
        // all others 0.
        int BossPoint = UnityEngine.Random.Range(0, mobs.Count);

        for (int i = 0; i < nMaxMobCount; i++)
        {
            GameObject monpf = mobs.Alloc(i);
            // Each monster is paired with the drop of the same index. The drop stays hidden until
            // dropanim moves it to the monster, shows it and calls GetItem(2). monpf and drppf are
            // declared inside the loop, so each lambda keeps its own pair.
            GameObject drppf = drops.Alloc(i);
            if (monpf && drppf)
            {
                monpf.transform.position = new Vector3(
                   UnityEngine.Random.Range(vSpawnRangeX.x, vSpawnRangeX.y),
                   UnityEngine.Random.Range(vSpawnRangeY.x, vSpawnRangeY.y),
                   0f
               );

                drppf.SetActive(false);
                monpf.GetComponent<RobyGoblinWrrCtrl>().dropanim = () =>                {
                    drppf.transform.position = monpf.transform.position;
                    drppf.SetActive(true);

                    //DropItem donation에 Item이 존재하면, 맵에 배치됨
                    //아이템 리스폰 관련 로직과, DropItem 클래스 확인
                    drppf.GetComponent<DropItem>().GetItem(2);
                };

                monpf.GetComponent<RobyGoblinWrrCtrl>().nState = (BossPoint == i) ? 1 : 0;

                monpf.GetComponent<RobyGoblinWrrCtrl>().Init();
            }
        }
    }

    /// <summary>
    /// Returns this monster to the pool and allocates a new one five seconds later.
    /// </summary>
    public void RobyGBLRevive(GameObject _gbl)
    {
        mobs.Free(_gbl);
        StartCoroutine(ProcRobyGBLRevive());
    }

    IEnumerator ProcRobyGBLRevive()
    {
        yield return new WaitForSeconds(5f);


        // Respawned monsters take any free slot, and about 10 % of them get nState 1.
        GameObject monpf = mobs.Alloc();
        GameObject drppf = drops.Alloc();
        if (monpf && drppf)
        {
            monpf.transform.position = new Vector3(
                UnityEngine.Random.Range(vSpawnRangeX.x, vSpawnRangeX.y),
                UnityEngine.Random.Range(vSpawnRangeY.x, vSpawnRangeY.y),
                0f
            );

            drppf.SetActive(false);
            monpf.GetComponent<RobyGoblinWrrCtrl>().dropanim = () =>
                {
                    drppf.transform.position = monpf.transform.position;
                    drppf.SetActive(true);
                    drppf.GetComponent<DropItem>().GetItem(2);
                };

            monpf.GetComponent<RobyGoblinWrrCtrl>().nState = UnityEngine.Random.value < 0.1f ? 1 : 0;

            
            monpf.GetComponent<RobyGoblinWrrCtrl>().Init();
        }
    }


    public void RobyBoxRevive()
    {
        StartCoroutine(ProcRobyBoxRevive());
    }

    /// <summary>
    /// After five seconds a coin flip either spawns a box and sets it as the player's target or
    /// starts another five-second try; with a one-half chance per try the mean wait is 2 tries, 10
    /// seconds.
    /// </summary>
    IEnumerator ProcRobyBoxRevive()
    {
        yield return new WaitForSeconds(5f);

        GameObject head = GameObject.Find("MemoryMap");
        if (UnityEngine.Random.value > 0.5f)
        {
            GameObject boxpf = boxs.Alloc();
            if (boxpf)
            {
                boxpf.transform.position = new Vector3(
                    UnityEngine.Random.Range(vSpawnRangeX.x, vSpawnRangeX.y),
                    UnityEngine.Random.Range(vSpawnRangeY.x, vSpawnRangeY.y),
                    0f
                );
                Player.GetComponent<AutoPlayerInRoby>().TargetBox = boxpf;
            }
        }
        else
        {
            RobyBoxRevive();
        }

    }

    #region 인피니트/ 필드,

    //인피니트 게이지 체크
    public void OnBtnStart_Infinity()
    {
        // With the collection popup closed, this opens the stage popup at the level holding the
        // first stage whose clear state is 1 (index 0 when none is found). The level shows as two
        // digits. The music switches even when the popup is not opened.
        if (!CollectionPopup.instance.bEnable)
        {
            int Idx = AppData.liClearState.IndexOf(1);
            if (Idx < 0)
            {
                Idx = 0;
            }
            int LV = (Idx / MAX_VIDEO_COUNT) + 1;

            StageStepPopup.instance.strTitle = string.Format("关卡 {0:00}. {1}", LV, LocalizedDiscription.GetDiscript(string.Format("disc_Stage_Step_Title_{0}", LV)));
            StageStepPopup.instance.nStage = LV;
            StageStepPopup.instance.Show();
        }

        SoundManager.Instance.Stop("bgm_lobi_01");
        
        SoundManager.Instance.Play("bgm_stage_choice_01");
    }

    #endregion


    /// <summary>
    /// Refreshes every frame: currency text, the archive counters, the post and archive badges, and
    /// the status button.
    /// </summary>
    IEnumerator RefleshPlayerInfo()
    {
        while (true)
        {
            txtCoin.text = string.Format("{0}", AppData.nCoin);
            txtRuby.text = string.Format("{0}", AppData.nRuby);

            //옷장에 아이템이 있으면 true
            var item1 = ItemStates.liInven.Where((InventoryCell cell) => AppData.GetItemData(cell.nID).eType == ItemData.ItemType.Item_Cloth);
            var item2 = ItemStates.liInven.Where((InventoryCell cell) => AppData.GetItemData(cell.nID).eType == ItemData.ItemType.Item_Pet);

            //아카이브 초과 방지, 갱신 개념 이제 필요없음
            //2018-02-09 갱신 필요없음 + 확인용 값으로 대체
            if (ArchiveDatas.dicArchiveParams.Count > 0)
            {
                // The costume and pet counters take the larger of the stored value and the current
                // count, so they never go down; nothing is written while the dictionary is empty.
                ArchiveDatas.dicArchiveParams["goldcheck"] = AppData.nCoin;
                ArchiveDatas.dicArchiveParams["costumecount"] = Mathf.Max(item1.ToList().Count, ArchiveDatas.dicArchiveParams["costumecount"]);
                ArchiveDatas.dicArchiveParams["petcount"] = Mathf.Max(item2.ToList().Count, ArchiveDatas.dicArchiveParams["petcount"]);
            }
       

            // tempNo works as a flag: it stops at 1 on the first unreceived post.
            int tempNo = 0;

            foreach (var pdata in AppData.liPosts)
            {
                if (!pdata.Value.bRecv)
                {
                    tempNo++;
                    break;
                }
            }


            // Rebuilt each frame with three entries, one per archive tab; nContentCount must not
            // have more than three entries, and each tab's scroll content must have at least that
            // many children.
            ArchivePopup.instance.news = new int[3];
            for (int i = 0; i < ArchivePopup.instance.nContentCount.Length; i++)
            {
                for (int j = 0; j < ArchivePopup.instance.nContentCount[i]; j++)
                {
                    GameObject go = ArchivePopup.instance.sclArchive[i].GetComponent<ScrollRect>().content.GetChild(j).gameObject;
                    if (go.GetComponent<ArchiveContent>().arc != null)
                    {
                        ArchivePopup.instance.news[i] += (go.GetComponent<ArchiveContent>().arc.nState == 1) ? 1 : 0;
                    }
                }
            }



            postcheck.SetActive(tempNo == 0 ? false : true);
            archcheck.SetActive(ArchivePopup.instance.news.ToList().FindAll((li) => li > 0).Count > 0);

            //보상받기 팝업창이 켜져있을 경우에는 스탯포인트 인풋 숨기기
            if (!LobbyBoxArea.activeInHierarchy)
            {
                btnStatus.gameObject.SetActive(AppData.nStatusPoint > 0);
            }
            
            yield return null;
        }
    }

    #region 로비 버튼 컨트롤 함수
    /// <summary>
    /// Closes the collection popup before the shop opens and switches from the lobby music to the
    /// shop music.
    /// </summary>
    public void OnBtnShop()
    {
        if (CollectionPopup.instance.bEnable)
            CollectionPopup.instance.OnBtnClose();
            

        SoundManager.Instance.Stop("bgm_lobi_01");
        SoundManager.Instance.Play("bgm_shop_01");

        ShopPopup.instance.Show();
    }

    public void OnBtnSkill()
    {
        if (CollectionPopup.instance.bEnable)
            CollectionPopup.instance.OnBtnClose();

        SoundManager.Instance.Stop("bgm_lobi_01");
        SoundManager.Instance.Play("bgm_skillshop_01");

        SkillPopup.instance.Show();
    }

    public void OnBtnUpgrade()
    {
        if (CollectionPopup.instance.bEnable)
            CollectionPopup.instance.OnBtnClose();

        UpgradePopup.instance.Show();
    }

    public void OnBtnSetting()
    {
        SettingPoup.instance.Show();
    }

    /// <summary>
    /// Acts as a toggle: a second press closes the open collection popup.
    /// </summary>
    public void OnBtnCollection()
    {
        if (CollectionPopup.instance.bEnable)
        {
            CollectionPopup.instance.OnBtnClose();
            return;
        }
        CollectionPopup.instance.Show();
    }


    public void OnBtnArchive()
    {
        if (CollectionPopup.instance.bEnable)
            CollectionPopup.instance.OnBtnClose();

        ArchivePopup.instance.Show();
    }

    public void OnBtnUserInfo()
    {
        if (CollectionPopup.instance.bEnable)
            CollectionPopup.instance.OnBtnClose();

        UserInfomationPopup.instance.Show();
    }

    /// <summary>
    /// The battle selection popup is closed before the day dungeon popup opens.
    /// </summary>
    public void OnBtnDayDG()
    {
        if (CollectionPopup.instance.bEnable)
            CollectionPopup.instance.OnBtnClose();

        SelectBattlePopup.instance.Close();
        DayDungeonPopup.instance.Show();
    }

    //출첵  1.년월이 지나가면 span 값이 증가 2.오차 계산할 필요 없음, 팝업에서 20초 지나가 그냥 날짜가 넘어간 것으로만 따짐
    public void OnDateCheck()
    {
        // strPrevCheckedDate is stored as "yyyy-MM-dd HH:mm:ss". If it can't be parsed, prev
        // becomes now, so bOnce ends up false.
        DateTime now = GameTime.Now;
        DateTime prev = DateTime.MinValue;
        if (!DateTime.TryParse(AppData.strPrevCheckedDate, out prev))
        {
            prev = now;
            AppData.strPrevCheckedDate = now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        //단 한번이라도 연속 출석 체크한 적이 없을 때, 기록들 초기화
        if (prev.Equals(DateTime.MinValue))
        {
            // A stored MinValue counts as checked yesterday, which makes bOnce true today.
            prev = now.AddDays(-1);
            AppData.strPrevCheckedDate = now.ToString("yyyy-MM-dd HH:mm:ss");

        }


        //일주일 체크가 완성 됐을 때 초기화
        if (AppData.liDayChecks.All((ObscuredInt i) => (int)i == 1))
        {
            // Once every day in liDayChecks is 1, the counters and days are reset and the stored
            // date goes back to MinValue, starting a new cycle.
            AppData.nCheck_Days = 0;
            AppData.nCheck_Weeks = 0;
            AppData.nCheck_Months = 0;
            for (int i = 0; i < AppData.liDayChecks.Count; i++)
            {
                AppData.liDayChecks[i] = 0;
            }

            prev = DateTime.MinValue;
            DateTime date10 = DateTime.MinValue;
            AppData.strPrevCheckedDate = date10.ToString("yyyy-MM-dd HH:mm:ss");
        }
        //출첵 보상 초기화, 상태메시지 표시 여부
        DateCheckPopup.instance.bOnce = prev < now && !(prev.Day == now.Day);
        // bOnce needs prev earlier than now and on a different day-of-month; prev on the 3rd at
        // 23:00 and now on the 4th at 08:00 gives true.
        DateCheckPopup.instance.Show();
        AppData.Save();
    }
    #endregion
    #region 타이틀 버튼 컨트롤 함수
    #region 포스트 박스
    public void OnPostBox()
    {
        if (CollectionPopup.instance.bEnable)
            CollectionPopup.instance.OnBtnClose();

        PostBoxPopup.instance.Show();
    }

    #endregion

    #region 탈것 팝업 사용안함...
    public void OnPetInfo()
    {
    }
    #endregion
    #endregion


    #region 멀티존 버튼 컨트롤 함수

    /// <summary>
    /// Sets the PvP mode and next scene name, then loads the "loading" scene rather than the target
    /// scene.
    /// </summary>
    public void OnMultizone()
    {
        SelectBattlePopup.instance.Close();
        AppData.eMainMode = AppData.MAIN_MODE.Main_PVP;
        AppData.strNextScene = "multi_zone";
        SceneManager.LoadSceneAsync("loading");
    }
    #endregion

    #region 월드보스 버튼 컨트롤 함수

    public void OnWorldBoss()
    {
        SelectBattlePopup.instance.Close();
        AppData.eMainMode = AppData.MAIN_MODE.Main_WorldBoss;
        AppData.strNextScene = "worldboss";
        AppData.strWorldBossName = "BlackDragon";
        SceneManager.LoadSceneAsync("loading");
    }
    #endregion



    public void OnSelectBattle()
    {
        SelectBattlePopup.instance.Show();
    }

    // 데이터 리셋(임시)
    public void OnBtnDataReset()
    {
        // The reset is saved at once, so it persists.
        AppData.ResetData();
        AppData.Save();
    }

    public void OnBtnQuit()
    {
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_GameExit_Ask"), () =>
        {
            Application.Quit();
        }, null, false);
    }

    public void DeleteGame()
    {
        MessagePopup.instance.ShowMsg(string.Format("{0}", LocalizedDiscription.GetDiscript("disc_GameDelete_Ask")), () =>
        {
            string tmpId = AppData.strUserID;
            string tmpNick = AppData.strNickName;
            AppData.LOGIN_STATE tmpType = AppData.eLoginState;
            // After the reset is saved, both buttons of the completion popup quit the app.
            AppData.ResetData();

            AppData.OnlySave();

            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_GameDelete_Complete"), () =>
            {
                Application.Quit();
            }, () =>
            {
                Application.Quit();
            }, true);

        }, null, false);
    }




    /// <summary>
    /// Saves only when the app is paused, not when it resumes.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            BeforeQuit();
        }
    }

    //데스크탑 X 버튼 처리 예시
    void OnApplicationQuit()
    {
        BeforeQuit();
    }
    /// <summary>
    /// Saves the post box and PetDB binaries if their objects exist, then AppData.
    /// </summary>
    public void BeforeQuit()
    {
        if (postbox) postbox.GetComponent<PostBox>().Save_Bin();
        if (GameObject.Find("PetDB")) GameObject.Find("PetDB").GetComponent<PetDB>().Save_Bin();

        AppData.Save();
    }



    #region 로비 서버 데이터 버튼 함수들

    public void OnBtnSaveInServer()
    {
        string preDisc = "disc_SaveServer_AOS_Ask";
        Action actSave = () =>
        {
            AppData.Save(); //데이터 수정이 있을 경우 업데이트 진행
        };

        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript(preDisc),
        () =>
        {
            // After confirmation, a non-zero login state shows the duplicated social login notice.
            if ((AppData.LOGIN_STATE)AppData.eLoginState != 0)
            {
                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_SocialLogin_Duplicated"), null, null, true);
            }
            
        }, null, false);
    }

    public void OnBtnLoadFromServer()
    {
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_LoadServer_Caution"),
        () =>
        {
            if ((AppData.LOGIN_STATE)AppData.eLoginState != 0)
            {
                SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_SocialLogin_Duplicated"), null, null, true);
            }
            
        }, null, false);
    }



    /// <summary>
    /// OnBtnShop runs first so the shop is open and its music playing before page 1, sub-tab 0 is
    /// chosen; the gold page uses sub-tab 1 and the package page uses page 0, sub-tab 0.
    /// </summary>
    public void OnBtnGoRubyShopPage()
    {
        OnBtnShop();
        ShopPopup.instance.OnBtnPage(1);
        ShopPopup.instance.OnBtnSubTab(0);
    }

    public void OnBtnGoGoldShopPage()
    {
        OnBtnShop();
        ShopPopup.instance.OnBtnPage(1);
        ShopPopup.instance.OnBtnSubTab(1);
    }

    public void OnBtnPackageShopPage()
    {
        OnBtnShop();
        ShopPopup.instance.OnBtnPage(0);
        ShopPopup.instance.OnBtnSubTab(0);
    }
    #endregion

    public void OnHelpClosePopup()
    {
        HelpClosePopup.SetActive(true);
    }

    public void OffHelpClosePopup()
    {
        // Setting the previous mode to title stops HelpClose and AfterLoad from treating later
        // calls as a story arrival.
        AppData.ePrevMainMode = AppData.MAIN_MODE.Main_Tittle;      //훑어 보다가 나와도, 팝업이 켜지지 않음
        HelpClosePopup.SetActive(false);

        HideGuids();
    }

    public void HelpClose()
    {
        // This check must come before OffHelpClosePopup, which overwrites ePrevMainMode.
        if(AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Story)
        {
            StartCoroutine(ProcPopups());
        }

        if (txtRuby)
        {
            txtRuby.gameObject.SetActive(true);
        }

        OffHelpClosePopup();
    }

    public void LockTouch(int _idx)
    {
        liTouchable[_idx].interactable = false;
    }

    public void UnLockTouch(int _idx)
    {
        liTouchable[_idx].interactable = true;
    }

    /// <summary>
    /// Locks every listed button; any value from 0 up leaves that one index usable, and -1 leaves
    /// all locked.
    /// </summary>
    public void AllLock(int _unlock)
    {
        liTouchable.ForEach((Button gr) => { gr.interactable = false; });

        if (_unlock > -1)
        {
            UnLockTouch(_unlock);
        }
    }

    public void AllUnLock()
    {
        liTouchable.ForEach((Button gr) => { gr.interactable = true; });
    }

    /// <summary>
    /// Must not be empty: integer Random.Range(0, 0) gives 0, and indexing an empty array then
    /// throws.
    /// </summary>
    public string[] strTips = new string[0];

    public void GetTip()
    {
        string strTip = LocalizedDiscription.GetDiscript(strTips[UnityEngine.Random.Range(0, strTips.Length)]);
        float dis = 0;
        int fontsize = 24;
        // The slide distance is 24 per non-whitespace character; a tip with 10 visible characters
        // gives 240, so the text starts at x 240 and the action runs from y 240 to y -240.
        dis = fontsize * strTip.Where(c => !char.IsWhiteSpace(c)).Count();

        txtTip.text = strTip;
        txtTip.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(dis, 0);
        txtTip.GetComponent<UIPositionAction>().Start = new Vector3(0, dis, 0);
        txtTip.GetComponent<UIPositionAction>().End = new Vector3(0, -dis, 0);

        txtTip.GetComponent<UIPositionAction>().Play();
    }


    ////////// 2차 팝업 관련

    //특별 이벤트
    public void OnBtnOpenEventShow()
    {
    }


    /// <summary>
    /// Shows the event popup and then the bug report popup, each awaited until its nState is 2.
    /// </summary>
    IEnumerator ViewEventpopups()
    {
        OpenEventPopup.instance.Show();

        yield return new WaitUntil(() => OpenEventPopup.instance.nState == 2);

        BugReportPopup.instance.Show();

        yield return new WaitUntil(() => BugReportPopup.instance.nState == 2);
    }


    //자동 보여질 이벤트들
    public void AutoOpenEventShow()
    {
        // Shows the event popup when DontView_Day is unset or at least 24 hours old; otherwise
        // nState is set to 2 so waiting code goes on at once, for example after only 23.5 hours.
        TimeSpan timespan = GameTime.Now - AppData.DontView_Day;
        if (AppData.DontView_Day.Equals(DateTime.MinValue) || timespan.TotalHours >= 24)
        {
            AppData.DontView_Day = DateTime.MinValue;
            OpenEventPopup.instance.Show();
        }
        else
        {
            OpenEventPopup.instance.nState = 2;
        }
    }
    public void AutoBugReportEventShow()
    {
        // Uses the same 24-hour rule as AutoOpenEventShow for the bug report popup.
        TimeSpan timespan = GameTime.Now - AppData.DontBugReportView_Day;
        if (AppData.DontBugReportView_Day.Equals(DateTime.MinValue) || timespan.TotalHours >= 24)
        {
            AppData.DontBugReportView_Day = DateTime.MinValue;
            BugReportPopup.instance.Show();
        }
        else
        {
            BugReportPopup.instance.nState = 2;
        }
    }

    public void OnBtnSpecialDailyCheck()
    {
        // The MinValue date string means not started: the start date is set to now, day 0 is
        // marked, and a logged-in player's state is sent to the server.
        if (AppData.strSpecialDailyStartDate.Equals((ObscuredString)DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss")))
        {
            AppData.strSpecialDailyStartDate = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            AppData.liSpecialDayChecks[0] = 1;
            if ((AppData.LOGIN_STATE)AppData.eLoginState > 0)
                ServerlessManager.Instance.Set_To_Server_SpecialDailyState(null, null);
        }
        DateTime now = GameTime.Now;

        DateTime prev = DateTime.MinValue;
        // This date uses DateTime's default ToString format; otherwise the parse fallbacks match
        // OnDateCheck.
        if (!DateTime.TryParse(AppData.strSpecialDailyDate, out prev))
        {
            prev = now;
            AppData.strSpecialDailyDate = now.ToString();
        }

        //단 한번이라도 연속 출석 체크한 적이 없을 때, 기록들 초기화
        if (prev.Equals(DateTime.MinValue))
        {
            prev = now.AddDays(-1);
            AppData.strSpecialDailyDate = now.ToString();
        }
        // Saving happens before the popup opens, so the start date and stored dates persist even
        // if the popup is left.
        AppData.Save();
        SpecialDateCheckPopup.instance.bOnce = prev < now && !(prev.Day == now.Day);
        SpecialDateCheckPopup.instance.Show();


    }
}
