using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Day dungeon entry screen: index 0 and 1 open by weekday, free entries come first, then extra
/// runs bought with an ad or 50 rubies.
/// </summary>
public class DayDungeonPopup : Popup
{
	public static DayDungeonPopup instance;

	public GameObject[] day_contents; // DD의 고블린 or 골렘
	public GameObject adruBack;
	public GameObject adrubypopup;
	public Button adBtn; // 광고 보기 버튼
	public Text txtRemainAR; // 추가 가능 횟수 표시 칸
	public Text txtRemainAD; // 추가 가능 횟수 표시 칸
	public GameObject effect; // 입장 불투명 패널

	AsyncOperation async_op;
	/// <summary>
	/// One slot per dungeon index, so only one countdown runs per card.
	/// </summary>
	Coroutine[] procCheck = new Coroutine[2];
	Coroutine[] procADTimer = new Coroutine[2];
	DateTime dtView_Ad = DateTime.MinValue;

	DateTime now; // 현재 시간
	TimeSpan dt; // 마지막 광고 시청 후 경과 시간


	private int nDD; // 고블린-0 , 골렘-1 / 일반 던전
	private int nDD_AR; // 추가 횟수 

	void Awake()
	{
		instance = this;

		Init();
	}

	public override void Show()
	{
		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_DayDungeonSelect;

		base.Show();
		adruBack.SetActive(false);
		adrubypopup.SetActive(false);

		Reflesh();
	}

	public override void Close()
	{
		base.Close();

		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
	}

	IEnumerator CheckTime(int _idx)
	{
		GameObject txtObj = day_contents[_idx].transform.Find("black").Find("Text").gameObject;
		Text txtTime = txtObj.GetComponent<Text>();

		// Target is next midnight by the device clock, while "now" below comes from GameTime, so
		// the two clocks can disagree.
		DateTime dtTarget = DateTime.Today; // 날짜 가져옴
		dtTarget = new DateTime(dtTarget.Year, dtTarget.Month, dtTarget.Day, 0, 0, 0); // 오늘 시 분 초
		dtTarget = dtTarget.AddDays(1); // + 1 계산


		while (true)
		{
			yield return new WaitForSeconds(1f);
			TimeSpan cTimeSpan = CustomADDateUser.Instance.GetSpan("reward_daydg");
			DateTime now = GameTime.Now;
			// Only Hours, Minutes and Seconds are shown, so a span longer than a day loses its
			// days.
			TimeSpan timeSpan = dtTarget - now; // 00시 - 현재 시간 = 남은 시간

			string strRemain = LocalizedDiscription.GetDiscript("disc_RemainTime"); // 남은 시간 텍스트
			txtTime.text = string.Format("{0}\n{1:00}:{2:00}:{3:00}", strRemain, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds); //

			if (CustomADDateUser.Instance.IsVaild("reward_daydg") == false) // 광고 준비가 되지 않은 상태 텍스트 표시 시작
			{

				// Ad cooldown is 30 minutes: 10 minutes after the last view this gives 00:20:00.
				TimeSpan timeS = (new TimeSpan(0, 30, 0)) - cTimeSpan; // 시간 차이 계산
				// Any negative part means the cooldown is over; the entry text is shown instead.
				if (timeS.Hours >= 0 && timeS.Minutes >= 0 && timeS.Seconds >= 0) // 시간 (시 , 분 , 초) 이 모두 0 이상이면
				{
					string strRemainAD = LocalizedDiscription.GetDiscript("disc_RemainLineTime"); // 광고까지 남은 시간 텍스트
					txtRemainAD.text = string.Format("{0}\n{1:00}:{2:00}:{3:00}", strRemainAD, timeS.Hours, timeS.Minutes, timeS.Seconds); // 광고까지 남은 시간 텍스트
				}
				else
				{
					txtRemainAD.text = LocalizedDiscription.GetDiscript("disc_ADDGEnter");
				}

				adBtn.interactable = false;
			}
			else
			{
				adBtn.interactable = true;
			}


		}
	}

	public void Reflesh()
	{
		// Sunday opens both dungeons; the other days alternate 0 on Mon/Wed/Fri and 1 on
		// Tue/Thu/Sat.
		DayOfWeek eDay = DateTime.Today.DayOfWeek;
		switch (eDay)
		{
			case DayOfWeek.Sunday:
				SetContent(0, true); // 고블린
				SetContent(1, true); // 골렘
				RefleshTimer(0);
				RefleshTimer(1);
				break;
			case DayOfWeek.Monday:
			case DayOfWeek.Wednesday:
			case DayOfWeek.Friday:
				SetContent(0, true); // 고블린
				SetContent(1, false); // 골렘
				RefleshTimer(0);
				break;
			case DayOfWeek.Tuesday:
			case DayOfWeek.Thursday:
			case DayOfWeek.Saturday:
				SetContent(0, false); // 고블린
				SetContent(1, true); // 골렘
				RefleshTimer(1);
				break;
		}
	}

	public void RefleshTimer(int _idx)
	{
		// The old coroutine is stopped first so repeated refreshes never stack two timers on one
		// label.
		if (procCheck[_idx] != null)
		{
			StopCoroutine(procCheck[_idx]);
			procCheck[_idx] = null;
		}

		if (procCheck[_idx] == null)
		{
			procCheck[_idx] = StartCoroutine(CheckTime(_idx));
		}
	}

	public void SetContent(int _idx, bool _b)
	{
		day_contents[_idx].transform.Find("lock").gameObject.SetActive(_b == false); // 가려주는 오브젝트 꺼
		GameObject OpenContent = day_contents[_idx].transform.Find("go").gameObject;  // 개방 해제 오브젝트
		GameObject txtDEnter = OpenContent.transform.Find("left").gameObject; // 입장 가능 여부 문구
		GameObject txtRemainC = OpenContent.transform.Find("mid").gameObject; // 남은 횟수

		txtRemainC.SetActive(false);
		
		// Free entries take priority; the extra count is shown only when they are used up.
		if (AppData.nRemainDD[_idx] >= 1) // 입장 가능 횟수 떨어졌는지 여부 확인
		{
			txtRemainC.SetActive(true);
			txtRemainC.GetComponent<Text>().text = string.Format("{0} {1}", LocalizedDiscription.GetDiscript("disc_RemainCount"), AppData.nRemainDD[_idx]);  // 오브젝트 활성 시키고 안에 glod/loon 만큼 값 넣어줌
		}
		else if (AppData.nRemainDD[_idx] <= 0)
		{
			if (AppData.nRemainDD_AR[_idx] > 0)  // 광고 횟수가 남을 경우
			{
				txtRemainC.SetActive(true);
				txtRemainC.GetComponent<Text>().text = string.Format("{0} {1}", LocalizedDiscription.GetDiscript("disc_AddedCount"), AppData.nRemainDD_AR[_idx]);
			}
			else
			{
				txtDEnter.GetComponent<Text>().text = LocalizedDiscription.GetDiscript("disc_DG_DontEnter");
				
				txtRemainC.SetActive(true);
				// 남은 입장 횟수는 없다고 써줌
				txtRemainC.GetComponent<Text>().text = string.Format("{0} {1}", LocalizedDiscription.GetDiscript("disc_RemainCount"), 0);  // 오브젝트 활성 시키고 안에 glod/loon 만큼 값 넣어줌
			}
		}
	}


	public void OnBtnDDAdRubyPopup(int _idx) // 광고, 루비 입장
	{
		// Opens only while extra runs remain; nDD_AR remembers which dungeon the purchase is for.
		if (AppData.nRemainDD_AR[_idx] > 0) // 추가 가능 횟수가 남았다면
		{
			nDD_AR = _idx;
			adruBack.SetActive(true); // 백 활성화
			adrubypopup.SetActive(true); // 팝업 활성화
			txtRemainAR.text = string.Format("{0} {1}", LocalizedDiscription.GetDiscript("disc_RemainCount"), AppData.nRemainDD_AR[nDD_AR]); // 텍스트 문구
		}
	}

	public void CloseAdRubyPopup() // X 키 비활성화
	{
		adrubypopup.SetActive(false);
		adruBack.SetActive(false);
	}

    public void OnBtnViewAD()
    {
        if (ZYAdAggregate.instance.IsVideoAvaliable("视频"))
        {
			TimeSpan sec = CustomADDateUser.Instance.GetSpan("reward_daydg");
			// Same 30 minute rule as the countdown, checked again so the button cannot bypass it.
			if (sec.TotalMinutes >= 30 || CustomADDateUser.Instance.IsVaild("reward_daydg"))
			{
				ViewAd(nDD_AR);
			}
		}
		else
        {
            SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"));
        }
	}

	public void OnBtnUsedRuby()
	{
		if (AppData.nRemainDD_AR[nDD_AR] > 0)
		{
			// Costs 50 rubies; the extra count is taken before the entry is granted.
			if (AppData.nRuby - 50 >= 0) // 루비 있을 경우 뺴고 + 광고 상태 바꿈
			{
				AppData.nRuby -= 50; // 루비 삭제
				AppData.nRemainDD_AR[nDD_AR]--; // 광고 상태 바꿈
				RubyUse(nDD_AR);
			}
			else // 루비가 없을 경우
			{
				MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"));
			}
		}
	}

	public void OnBtnPlayDayDungeon_gold()
	{
		GameObject txtRemainC = day_contents[0].transform.Find("go").gameObject.transform.Find("mid").gameObject;

		// Entry uses up one free run and saves before the scene starts loading, so leaving
		// mid-load still counts the run.
		if (AppData.nRemainDD[0] > 0)
		{
			AppData.eMainMode = AppData.MAIN_MODE.Main_DayDungeon_gold;
			AppData.strNextScene = "daydungeon"; // 로딩 씬 불러올 때 같이 불러줌
			AppData.nRemainDD[0] -= 1; // 던전을 선택할 경우 고블린 입장 값을 1개 감소
			float dur = 1; // loading 맞추지 위한 시간 설정
			AppData.Save();

			StartCoroutine(LoadStageScene(dur));
		}
		else if (AppData.nRemainDD_AR[0] > 0) // 추가 입장 횟수가 있을 경우
		{
			OnBtnDDAdRubyPopup(0); // 팝업창 불러옴
		}
		else
		{
			MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_DG_NotCount"));
		}
	}

	public void OnBtnPlayDayDungeon_loon()
	{
		GameObject txtRemainC = day_contents[1].transform.Find("go").gameObject.transform.Find("mid").gameObject;

		if (AppData.nRemainDD[1] > 0)
		{
			AppData.eMainMode = AppData.MAIN_MODE.Main_DayDungeon_loon;
			AppData.strNextScene = "daydungeon"; // 로딩 씬 불러올 때 같이 불러줌
			AppData.nRemainDD[1] -= 1; // 던전을 선택할 경우 골렘 입장 값을 1개 감소
			float dur = 1; // loading 맞추지 위한 시간 설정
			AppData.Save();

			StartCoroutine(LoadStageScene(dur));
		}
		else if (AppData.nRemainDD_AR[1] > 0) // 추가 입장 횟수가 있을 경우
		{
			OnBtnDDAdRubyPopup(1); // 팝업창 불러옴
		}
		else
		{
			MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_DG_NotCount"));
		}
	}

	IEnumerator LoadStageScene(float _dur)
	{
		// Lobby state is cleared so the popup's Close does not put it back to the main lobby.
		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_None;
		AppData.ePrevMainMode = AppData.MAIN_MODE.Main_Lobby;

		float timer = 0f;
		// timer advances 90 degrees per second, so sin(timer) fades the panel from 0 to 1 in about
		// one second.
		float speed = 90;
		float mtimer = 90f;

		async_op = SceneManager.LoadSceneAsync("loading");
		// The loading scene loads in the background but waits until the fade has finished.
		async_op.allowSceneActivation = false;

		effect.SetActive(true);
		while (timer < mtimer)
		{
			yield return null;
			timer += Time.deltaTime * speed;
			effect.GetComponent<Image>().color = new Color(0, 0, 0, Mathf.Sin(timer * Mathf.Deg2Rad));
		}

		async_op.allowSceneActivation = true;
	}

	IEnumerator IsViewingAd()
	{
		while (true)
		{
			yield return null;
			now = GameTime.Now;
			dt = now - AppData.View_Ad_DD_ToDay;
		}
	}

	public void ViewAd(int _idx)
	{
		if (ZYAdAggregate.instance.IsVideoAvaliable("视频"))
		{
			// The view time is taken from now, which is only updated by IsViewingAd.
			this.dtView_Ad = now;
			this.nDD = _idx;
			// In the editor and on desktop the reward is given at once without an ad.
			if ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer))
				ZYAdAggregate.instance.ShowVideo(new Action(this.AD_Reward), null, "视频");
			else
				this.AfterAd();
		}
		else
		{
			SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"));
		}
	}

    public void RubyUse(int _idx)
	{
		nDD = _idx;
		AfterRubyUse();
	}

	public void AfterRubyUse()
    {
		// Adds one free run, which the play handler below spends straight away.
		AppData.nRemainDD[nDD]++;

		if (nDD == 0)
		{
			OnBtnPlayDayDungeon_gold();
		}
		else
		{
			OnBtnPlayDayDungeon_loon();
		}
	}

	public void AfterAd()
	{
		ArchiveDatas.dicArchiveParams["viewadcount"]++;

		AppData.View_Ad_DD_ToDay = dtView_Ad; // 시청 시간 업데이트
		// nDD_AR picks which extra count is reduced and nDD which free count is raised; both are
		// set to the same index before this runs.
		AppData.nRemainDD_AR[nDD_AR]--; // 광고 횟수 1 감소
		AppData.nRemainDD[nDD]++; // 던전 입장 횟수 1 증가 시킴

		CustomADDateUser.Instance.View("reward_daydg");

		if (nDD == 0)
        {
			CustomFlagUser.Instance.Counting("ad_goblin_once");
			CustomFlagUser.Instance.Counting_Buy("ad_goblin_once");
			OnBtnPlayDayDungeon_gold();
		}
		else
        {
			CustomFlagUser.Instance.Counting("ad_golem_once");
			CustomFlagUser.Instance.Counting_Buy("ad_golem_once");
			OnBtnPlayDayDungeon_loon();
		}
	}

	// 광고 시청 확인

	public void AD_Reward()
	{
		AfterAd();
	}
}
