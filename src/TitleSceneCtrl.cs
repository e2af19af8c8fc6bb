using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The title screen loads local data, asks for terms acceptance when needed, then logs in and picks
/// the story or the lobby scene.
/// </summary>
public class TitleSceneCtrl : MonoBehaviour {

    #region Property

    /// <summary>
    /// 상태 글자
    /// </summary>
    public Text txtStatus;

    /// <summary>
    /// 게임 처음 시작 여부
    /// </summary>
    public bool bStart;

    /// <summary>
    /// 코루틴 글자 깜빡임
    /// </summary>
    private Coroutine procText;

    /// <summary>
    /// 테스트 시에만 True 아니면 항상 False
    /// </summary>
    private bool bTest;

    /// <summary>
    /// 서버에 올라온 버전과 빌드하려는 파일의 버전이 동일한 지 체크
    /// </summary>
    private bool bSameVersion;

    /// <summary>
    /// 스토어 버전 체크를 위한 스토어 기본 주소
    /// </summary>
    private ObscuredString strStore = "https://play.google.com/store/apps/details?id=com.quavovel.Littlemage";

    /// <summary>
    /// 로그인 시킨 후 아레나 정보만 획득 한 경우 다시 로그인 하지 않도록 플래그
    /// </summary>
    private bool bFirst = true;

    /// <summary>
    /// 서버 들어가고 아레나 데이터 업로드, 다운로드인지 확인해 서버 아레나 데이터 값을 설정해줍니다.
    /// </summary>
    private int nSLoadState = -1;

    #endregion

    #region Default MonoBehaviour Func

    private void Start()
    {
        AppData.eMainMode   = AppData.MAIN_MODE.Main_Tittle;
        SoundManager.Instance.Play("bgm_title_01");
        // A missing key gives -1; AcptAndLogin sends only LOGIN_NONE to the login popup, and every
        // other value, -1 included, goes straight to GoLobby.
        AppData.eLoginState = (AppData.LOGIN_STATE)ObscuredPrefs.GetInt("LoginState", -1);
        AppData.bCheckAccepts = ObscuredPrefs.GetBool("CheckAccepts");

        // 최초로 보이는 Status Text : Blank
        txtStatus.text = "";

        /// 텍스트 깜빡임 코루틴 시작
        StartTextAnim();
    }

    /// <summary>
    /// 스토어 버전 체크 양호, 위험 분리 코루틴
    /// </summary>
    /// <param name="_same"> 스토어와 동일 버전일 경우에 대한 액션</param>
    /// <param name="_diff">  스토어와 다른 버전일 경우에 대한 액션</param>
    /// <returns></returns>
    private IEnumerator CheckVersion(System.Action _same, System.Action _diff)
    {
        // URI와 연결 시도하는 인스턴스 생성
        WWW www = new WWW(strStore);
        // The store page is fetched and the version is read from its HTML text.
        yield return www;

        // 연결 실패하지 않은 경우
        if (www.error == null)
        {
            // 스토어 버전을 비교하는 곳
            int nFindStringIndex = www.text.IndexOf("softwareVersion");
            // This assumes the marker is present and that 30 characters follow it. IndexOf returns
            // -1 when the marker is missing, and Substring then throws.
            string buffer = www.text.Substring(nFindStringIndex, 30);

            int n = buffer.IndexOf(">");
            // The slice is one character longer than the local version and is trimmed, so
            // surrounding spaces are tolerated. For "1.2.3" it takes 6 characters after '>' and
            // compares them exactly.
            if (buffer.Substring(n + 1, Application.version.Length + 1).Trim().Equals(Application.version))
            {
                bSameVersion = true;
                _same();
            }
            else
            {
                _diff();
            }
        }
        // 연결 실패
        else
        {
            // 연결 실패 명시
            InternetCautionPopup.instance.Show();
        }
    }

    /// <summary>
    /// 서버에서 정보가 올 경우 데이터를 획득해옵니다.
    /// </summary>
    public void FromServer()
    {
        nSLoadState = -1;
        // The getter only defines how daily counts are stored when data arrives; nothing here
        // sends a request.
        ServerlessManager.Getter getDaily = delegate (object obj)
        {
            DailyInfo.liDailyIDCount = (List<string[]>)obj;
        };
    }
    #endregion Default MonoBehaviour Func

    #region Public Func : Functions for Chain of Event

    /// <summary>
    /// 체인에서 로드 부분 다시 실행되지 않도록 함
    /// </summary>
    public void AfterSetup()
    {
        AppData.Load();
    }

    /// <summary>
    /// MainScene으로 넘어가기 - 만약 실패시 작업 필요
    /// </summary>
    public void NextScene()
    {
        // bTutorial chooses between the story scene and the lobby; both routes go through the
        // "loading" scene, which reads strNextScene.
        if (AppData.bTutorial)
        {
            AppData.strNextScene        = "story";
            AppData.eMainMode           = AppData.MAIN_MODE.Main_Story;
            AppData.ePrevMainMode       = AppData.MAIN_MODE.Main_Tittle;
        }
        else
        {
            // The last-played time is loaded only for the lobby route.
            AppData.LoadLastedTime();

            AppData.eMainMode           = AppData.MAIN_MODE.Main_Lobby;
            AppData.ePrevMainMode       = AppData.MAIN_MODE.Main_Tittle;

            AppData.strNextScene        = "roby";
        }

        SoundManager.Instance.Stop("bgm_title_01");
        SceneManager.LoadSceneAsync("loading");
    }

    /// <summary>
    /// 소셜 로그인 실패 or 바로접속으로 넘어온 경우 호출
    /// </summary>
    public void AfterSocial_Guest()
    {
        NextScene();
    }

    /// <summary>
    /// 소셜 로그인 성공한 경우 호출
    /// </summary>
    public void AfterSocial_AndroidOrIOS()
    {
        // This status appears on the social path even though no server call is made here.
        txtStatus.text = "Failed Load From Server!";
        // Nickname까지 저장
        AppData.Save();
        NextScene();
    }

    /// <summary>
    /// 서버로 부터 받아온 유저 아레나 정보 성공시 호출, RankingScene에서 활용
    /// </summary>
    private void AfterFromServer()
    {
        txtStatus.text = "Load User Infomation Complete!";
        // Nickname까지 저장
        AppData.Save();
        NextScene();
    }
    /// <summary>
    /// 서버로 부터 유저 아레나 정보 받아오기 실패시 호출.
    /// </summary>
    private void AfterFromServer_Failed()
    {
        txtStatus.text = "Load User Infomation Failed!";
        // Nickname까지 저장
        AppData.Save();
        NextScene();
    }

    /// <summary>
    /// 서버에 정보 보내기 성공시 호출, RankingScene에서 활용
    /// </summary>
    private void AfterToServer()
    {
        txtStatus.text = "Save User Infomation Complete!";
        // Nickname까지 저장
        AppData.Save();
        NextScene();
    }
    /// <summary>
    /// 서버로 정보 보내기 실패시 호출.
    /// </summary>
    private void AfterToServer_Failed()
    {
        txtStatus.text = "Save User Infomation Failed!";
        // Nickname까지 저장
        AppData.Save();
        NextScene();
    }

    /// <summary>
    /// 로컬 데이터를 불러온 뒤 약관 동의 및 로그인 진행
    /// </summary>
    public void StartTextAnim()
    {
        /// 로컬 데이터 리스트에 따른 사용자 정보 획득
        ArchiveDatas.LoadFromLocal();

        // 약관 동의 for GooglePlay
        AppData.LoadCheckAccept();

        /// 데일리 정보 로컬 획득 - 마지막 실행 시간 획득
        DailyInfo.SetLocal();

        // This throws if the scene has no object named "PetDB".
        GameObject.Find("PetDB").GetComponent<PetDB>().Load_Bin();

        /// Server Check
        FromServer();

        StartCoroutine(AcptAndLogin());
    }


    public IEnumerator AcptAndLogin()
    {
        // The 2 second wait leaves the title visible before any popup opens.
        yield return new WaitForSeconds(2.0f);

        // The terms popup is shown only to Korean-language players who have not yet accepted.
        // Everyone else goes straight to the login check.
        if (!AppData.bCheckAccepts && LocalizedDiscription.eType == LocalizedDiscription.Local_Type.Local_Kor)
        {
            yield return new WaitForEndOfFrame();
            AcceptPoup.instance.Show();
        } else
        {
            if(AppData.eLoginState == AppData.LOGIN_STATE.LOGIN_NONE)
            {
                yield return new WaitForEndOfFrame();

                bFirst = true;
                LoginPopup.instance.Show();
            }
            else
            {
                bFirst = false;
                GoLobby();
            }
        }
    }


    /// <summary>
    /// Login Button 클릭시 체인 시작
    /// </summary>
    public void OnBtnLogin()
    {
        // NickName Save
        AppData.strNickName = NicknameCautionPopup.instance.strNick;
        ObscuredPrefs.SetString("NickName", AppData.strNickName);

        GoLobby();
    }

    /// <summary>
    /// 정상적인 로드를 확인하셨다면 루비 씬으로 가셔도 됩니다.
    /// </summary>
    public void GoLobby()
    {
        // Local data is reloaded before the refill check so that Playing_FirstTime and the entry
        // counts come from storage.
        AfterSetup();

        // if (피로도 자동충전 if)
        System.DateTime currTime = GameTime.Now;
        // This is the same one-day refill rule as in the story scene: when 24 hours or more have
        // passed, counts are reset to 1 and 2 and the day restarts.
        if ((currTime - AppData.Playing_FirstTime).TotalDays >= 1)   // 1day
        {
            AppData.Playing_FirstTime   = currTime;
            AppData.nRemainDD[0]        = 1;
            AppData.nRemainDD[1]        = 1;
            AppData.nRemainDD_AR[0]     = 2;
            AppData.nRemainDD_AR[1]     = 2;
        }

        // 피로도 수정이고 뭐고 이건 어쩔 수 없는 것으로...,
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

    #endregion Public Func : Functions for Chain of Event
}
