using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Drives the story intro: typed narration over three illustrations, an optional skip, then the
/// nickname popup and the move to the lobby through the loading scene.
/// </summary>
public class StorySceneCtrl : MonoBehaviour {

    #region Property

    /// <summary>
    /// 설명 글자
    /// </summary>
    public Text txtDiscript;

    /// <summary>
    /// 스킵 버튼
    /// </summary>
    public Button btnSkip;

    /// <summary>
    /// 계정 생성시 사용할 닉네임을 입력하는 팝업
    /// </summary>
    public GameObject CautionPopup;

    /// <summary>
    /// 급격한 화면 변환시 사용할 플래시 효과
    /// </summary>
    public GameObject flash;

    /// <summary>
    /// 설명 가속 버튼
    /// </summary>
    public Button btnDiscAcc;

    /// <summary>
    /// 튜토리얼 일러스트 배열
    /// </summary>
    public Sprite[] sprBegins;

    /// <summary>
    /// 튜토리얼 코루틴
    /// </summary>
    private Coroutine procTuto;

    /// <summary>
    /// 튜토리얼 즉각 스킵 코루틴
    /// </summary>
    private Coroutine procAllCancelOrDontActions;

    /// <summary>
    /// 튜토리얼 상태
    /// </summary>
    private int nTutoState = -1;

    #endregion Property

    #region Default MonoBehaviour Func

    void Start()
    {
        // Tutorial Active, NickName Popup Inactive
        CautionPopup.SetActive(false);

        // Stage counters are reset here so values left over from an earlier session do not carry
        // into the first play; combo starts at -1, not 0.
        AppData.nGoldInStage    = 0;
        AppData.nComboInStage   = -1;

        // Arena 전투 시 사용하는 시간 초기화 작업
        AppData.prevHitTime     = System.DateTime.MinValue;
        // A MinValue previous hit time makes the first hit interval huge, so it never reads as a
        // rapid repeat hit.
        AppData.currHitTime     = GameTime.Now;

        // Lobby First 화면에서 튜토리얼로 진입 가능
        AppData.eMainMode       = AppData.MAIN_MODE.Main_Story;

        // 바로접속 버튼을 비활성화
        btnDiscAcc.gameObject.SetActive(false);

        // This must run after the accelerate button is hidden, because the coroutine it starts
        // turns that button back on only once narration begins.
        InitAfterPlayerCreate();
    }

    /// <summary>
    /// Public so it can be called again after a player is created; each call starts another
    /// narration coroutine without stopping the one held in procTuto.
    /// </summary>
    public void InitAfterPlayerCreate()
    {
        // 로딩 이펙트 초기화
        GameObject.Find("LoadEffect").GetComponent<ToMainLoadingEffect>().OnColor(Color.black);

        procTuto = StartCoroutine(TutorialAnim_First());
    }

    #endregion Default MonoBehaviour Func

    #region Public Func : Functions for UI Action of Tutorial

    /// <summary>
    /// 가속버튼 다운시 재생 속도 가속
    /// </summary>
    /// <param name="_data"></param>
    public void OnBtnDiscAccDown(BaseEventData _data)
    {
        // Holding the button halves the per-character interval: 0.035 to 0.0175 seconds, so a
        // 40-character line types in 0.7 seconds instead of 1.4.
        txtDiscript.gameObject.GetComponent<UITypewritterAction>().fInterval = 0.0175f;
    }

    /// <summary>
    /// 가속버튼 업시 재생 속도 원래대로
    /// </summary>
    /// <param name="_data"></param>
    public void OnBtnDiscAccUp(BaseEventData _data)
    {
        // This restores the normal rate; the value must match the speed the typewriter is expected
        // to use by default.
        txtDiscript.gameObject.GetComponent<UITypewritterAction>().fInterval = 0.035f;
    }

    /// <summary>
    /// 처음 튜토리얼
    /// </summary>
    /// <returns></returns>
    IEnumerator TutorialAnim_First()
    {
        // This track is stopped by name in the skip and at the end of the sequence, so the three
        // names must stay identical.
        SoundManager.Instance.Play("bgm_tutorial_front_illust_01");

        // 그전 타이틀 화면 지나갈 동안 대기
        yield return new WaitForSeconds(1.0f);
        txtDiscript.gameObject.SetActive(true);
        btnDiscAcc.gameObject.SetActive(true);

        // This path goes through SafeArea and throws if any node is renamed; the same lookup is
        // repeated in ProcAllCancelOrDontActions.
        GameObject img      = GameObject.Find("Canvas").transform.Find("SafeArea").Find("imgLoading").gameObject;
        UIColorAction actColor = img.GetComponent<UIColorAction>();
        UITypewritterAction actWritter = txtDiscript.gameObject.GetComponent<UITypewritterAction>();

        // Korean text gets its own typing mode; every other language shares one.
        if (LocalizedDiscription.eType == LocalizedDiscription.Local_Type.Local_Kor)
        {
            actWritter.eCodeType = UITypewritterAction.CodeType.Code_Kor;
        }
        else
        {
            actWritter.eCodeType = UITypewritterAction.CodeType.Code_NoneKor;
        }

        // 첫번 째 일러스트 + 1
        img.GetComponent<Image>().overrideSprite = sprBegins[0];

        // 일러스트 연출 시작
        actColor.Start = new Color(0, 0, 0, 1);
        actColor.End = new Color(1, 1, 1, 1);
        actColor.During = 0.5f;
        // Each illustration fades in from black to full colour over 0.5 seconds.
        actColor.Play(true);

        // 설명 연출 시작
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment1");
        actWritter.Play(true);

        // 설명 연출 재생이 끝날때 까지 대기
        yield return new WaitUntil(delegate { return actWritter.IsDone; });

        // 2초 수다
        yield return new WaitForSeconds(2.0f);

        // 2번 째 튜토리얼 - 시작
        // 시작 메멘트 1줄 하고 2 초 대기
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment2");
        actWritter.Play(true);

        // 설명 연출 재생이 끝날때 까지 대기
        yield return new WaitUntil(delegate { return actWritter.IsDone; });

        // 2초 수다
        yield return new WaitForSeconds(2.0f);

        // 일러스트 변경전 블랙 처리
        actColor.Start = new Color(1, 1, 1, 1);
        actColor.End = new Color(0, 0, 0, 1);
        actColor.During = 0.5f;
        actColor.Play(true);

        // The wait equals the fade time, so the sprite swap happens while the screen is fully
        // black and is never seen mid-fade.
        yield return new WaitForSeconds(actColor.During);

        // 두번 째 일러스트 + 1
        img.GetComponent<Image>().overrideSprite = sprBegins[1];

        // 일러스트 변경 연출
        actColor.Start = new Color(0, 0, 0, 1);
        actColor.End = new Color(1, 1, 1, 1);
        actColor.During = 0.5f;
        actColor.Play(true);

        // 설명 연출
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment3");
        actWritter.Play(true);

        // 설명 연출 재생이 끝날때 까지 대기
        yield return new WaitUntil(delegate { return actWritter.IsDone; });

        // 2초 수다
        yield return new WaitForSeconds(2.0f);

        // 추억 이펙트 - 검
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment4");
        actWritter.Play(true);

        // 설명 연출 재생이 끝날때 까지 대기
        yield return new WaitUntil(delegate { return actWritter.IsDone; });

        // 2초 수다
        yield return new WaitForSeconds(2.0f);

        // 추억 이펙트 - 나무
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment5");
        actWritter.Play(true);

        // 설명 연출 재생이 끝날때 까지 대기
        yield return new WaitUntil(delegate { return actWritter.IsDone; });

        // 2초 수다
        yield return new WaitForSeconds(2.0f);

        // 추억 이펙트 - 방패
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment6");
        actWritter.Play(true);

        // 설명 연출 재생이 끝날때 까지 대기
        yield return new WaitUntil(delegate { return actWritter.IsDone; });

        // 2초 수다
        yield return new WaitForSeconds(2.0f);

        // 일러스트 변경전 블랙 처리
        actColor.Start = new Color(1, 1, 1, 1);
        actColor.End = new Color(0, 0, 0, 1);
        actColor.During = 0.5f;
        actColor.Play(true);

        // sprBegins must hold at least three sprites, indexes 0 to 2, or the next line throws.
        yield return new WaitForSeconds(actColor.During);

        // 세번 째 일러스트 + 1
        img.GetComponent<Image>().overrideSprite = sprBegins[2];

        // 일러스트 변경 연출
        actColor.Start = new Color(0, 0, 0, 1);
        actColor.End = new Color(1, 1, 1, 1);
        actColor.During = 0.5f;
        actColor.Play(true);

        // 마지막 멘트 - 감상에 젖으며 단잠을 자고 있던 당신은 건방진 몬스터들의 인기척 때문에 잠에서 깨어났다. -> 1번
        // 마지막 멘트 - 무기를 빼어들고 짜증내며 몬스터들을 토벌시작 -> 2번
        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment7");
        actWritter.Play(true);

        // 설명 연출 재생이 끝날때 까지 대기
        yield return new WaitUntil(delegate { return actWritter.IsDone; });

        // 2초 수다
        yield return new WaitForSeconds(2.0f);

        actWritter.End = LocalizedDiscription.GetDiscript("disc_Tuto_Ment8");
        actWritter.Play(true);

        // 설명 연출 재생이 끝날때 까지 대기
        yield return new WaitUntil(delegate { return actWritter.IsDone; });

        // 1.5s 수다
        yield return new WaitForSeconds(1.5f);

        txtDiscript.gameObject.SetActive(false);
        btnDiscAcc.gameObject.SetActive(false);

        // 플래쉬 연출
        flash.SetActive(true);
        flash.GetComponent<UIColorAction>().Play(true);
        // GetComponent is evaluated every frame until the flash finishes; the flash must end on
        // its own or the sequence stalls here.
        yield return new WaitUntil(delegate { return flash.GetComponent<UIColorAction>().IsDone; });

        flash.SetActive(false);
        // The illustration is hidden only after the flash, so the nickname popup appears on a
        // cleared screen.
        img.SetActive(false);

        // 별명 팝업 연출 - 화면 변환 팝업이니 플래쉬 그 다름에 팝업이 재생되어야 함
        SoundManager.Instance.Stop("bgm_tutorial_front_illust_01");
        // When the story runs to the end, AppData.bTutorialSkip is not set here.
        NicknamePopup.instance.Show();
    }

    /// <summary>
    /// 튜토 리얼 스킵 버튼 클릭
    /// </summary>
    public void SkipFirstAnim()
    {
        SoundManager.Instance.Stop("bgm_tutorial_front_illust_01");

        // Both branches assign the same handlers, so nTutoState has no effect on the popup.
        if (nTutoState == 1)
        {
            TutorialSkipPopup.instance.actSkip = delegate
            {
                GoQuestion();
            };
            // Clearing actGo drops any handler left from an earlier Show, so only the skip path
            // can run.
            TutorialSkipPopup.instance.actGo = null;
            TutorialSkipPopup.instance.Show();
        }
        else
        {

            TutorialSkipPopup.instance.actSkip = delegate
            {
                GoQuestion();
            };
            TutorialSkipPopup.instance.actGo = null;
            TutorialSkipPopup.instance.Show();
        }
    }

    private void GoQuestion()
    {
        // The cancel loop runs for the rest of the scene. It keeps the story objects hidden even
        // though procTuto is never stopped.
        procAllCancelOrDontActions = StartCoroutine(ProcAllCancelOrDontActions());

        // nTutoState starts at -1 and is never changed in this class, so a skip always sets the
        // flag.
        if (nTutoState != 4)
        {
            AppData.bTutorialSkip = true;
        }

        btnSkip.gameObject.SetActive(false);
        NicknamePopup.instance.Show();
    }

    /// <summary>
    /// 튜토 리얼 스킵 즉시 모든 액션 중단 코루틴
    /// </summary>
    /// <returns></returns>
    IEnumerator ProcAllCancelOrDontActions()
    {
        GameObject img = GameObject.Find("Canvas").transform.Find("SafeArea").Find("imgLoading").gameObject;
        UIColorAction actimg = img.GetComponent<UIColorAction>();
        UITypewritterAction actWritter = txtDiscript.gameObject.GetComponent<UITypewritterAction>();

        UIColorAction actFlash = flash.GetComponent<UIColorAction>();

        // The loop runs without end and hides everything every frame, so a step of the
        // still-running narration coroutine cannot show an object again. The second block repeats
        // this within the same iteration after the yield.
        while (true)
        {
            actimg.Stop();
            img.SetActive(false);

            actWritter.Stop();
            txtDiscript.gameObject.SetActive(false);
            btnDiscAcc.gameObject.SetActive(false);

            actFlash.Stop();
            flash.SetActive(false);

            yield return null;

            actimg.Stop();
            img.SetActive(false);

            actWritter.Stop();
            txtDiscript.gameObject.SetActive(false);
            btnDiscAcc.gameObject.SetActive(false);

            actFlash.Stop();
            flash.SetActive(false);

        }
    }


    #endregion Public Func : Functions for UI Action of Tutorial

    #region Public Func : Functions for Chain of Event

    /// <summary>
    /// 체인에서 로드 부분 다시 실행되지 않도록 함
    /// </summary>
    public void AfterSetup()
    {

        AppData.Load();

    }

    /// <summary>
    /// Login Button 클릭시 체인 시작
    /// </summary>
    public void OnBtnLogin()
    {
        // NickName Save
        AppData.strNickName = NicknameCautionPopup.instance.strNick;
        // The nickname is written to ObscuredPrefs at once, before GoLobby saves the rest of the
        // data.
        ObscuredPrefs.SetString("NickName", AppData.strNickName);

        GoLobby();
    }

    /// <summary>
    /// 소셜 로그인 실패 or 바로접속으로 넘어온 경우 호출
    /// </summary>
    public void AfterSocial_Guest()
    {
        NextScene();

    }

    public void NextScene()
    {
        AppData.bTutorial           = false;
        AppData.strNextScene        = "roby";
        AppData.ePrevMainMode       = AppData.MAIN_MODE.Main_Story;
        SoundManager.Instance.Stop("bgm_stage_01");
        SceneManager.LoadSceneAsync("loading");
    }

    /// <summary>
    /// 소셜 로그인 성공한 경우 호출
    /// </summary>
    public void AfterSocial_AndroidOrIOS()
    {
        // On this path the save and the scene change run inside an ActionAfterFailed wrapper,
        // unlike the guest path, which goes straight on.
        new ActionAfterFailed(
            () =>
            {
                AppData.Save();
                NextScene();
            }
        ).Invoke();
    }

    /// <summary>
    /// 정상적인 로드를 확인하셨다면 루비 씬으로 가셔도 됩니다.
    /// </summary>
    public void GoLobby()
    {
        // 로딩 이펙트 변경
        GameObject last_black = GameObject.Find("Canvas").transform.Find("SafeArea").Find("last_black").gameObject;
        last_black.SetActive(true);
        last_black.GetComponent<UIColorAction>().Play(true);

        // The skip flag is saved before OnlySave and the reload in AfterSetup, so the load cannot
        // overwrite it.
        ObscuredPrefs.SetBool("TutorialSkip", AppData.bTutorialSkip);

        AppData.OnlySave();

        AfterSetup();

        // if (피로도 자동충전 if)
        System.DateTime currTime = GameTime.Now;
        // Entries refill once a full day has passed since Playing_FirstTime. For example, 23 hours
        // later gives no refill, and 25 hours later refills and restarts the day from now.
        if ((currTime - AppData.Playing_FirstTime).TotalDays >= 1)   // 1day
        {
            AppData.Playing_FirstTime   = currTime;
            // These set the counts outright rather than adding, so unused entries never build up
            // past 1 and 2.
            AppData.nRemainDD[0]        = 1;
            AppData.nRemainDD[1]        = 1;
            AppData.nRemainDD_AR[0]     = 2;
            AppData.nRemainDD_AR[1]     = 2;
        }
        // Playing_Time is updated on every entry, whether or not a refill happened.
        AppData.Playing_Time            = currTime;

        if (AppData.eLoginState == AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            AfterSocial_Guest();
        }
        else
        {
            AfterSocial_AndroidOrIOS();
        }
    }

    private void AfterLoadFromServer()
    {
        AppData.Save();
        NextScene();
    }

    private void AfterSaveToServer()
    {
        AppData.Save();
        NextScene();
    }

    private void AfterServerFailed()
    {
        AppData.Save();
        NextScene();
    }

    #endregion Public Func : Functions for Chain of Event

}
