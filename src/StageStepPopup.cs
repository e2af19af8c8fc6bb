/*
 * Shows one chapter of ten stages (nStage), with its total stars and three star-reward tiers at
 * 10, 20 and 30 stars. Reflesh adds up the stars, sizes the gauge and enables btnGet when the next
 * unclaimed tier is reached. OnBtnGetStarPresent grants that tier from the tables, adds one to the
 * stored claim count, saves, and shows the reward in the first frame. OffStarPresentPopup then
 * refreshes the view. The previous and next buttons wrap around the chapters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StageStepPopup : Popup {

	public static StageStepPopup instance;

	public string strTitle = "";
	public int nStage = 1;
	public GameObject[] Steps;
	public Text txtTitle;

	public Sprite[] sprPresentButton;
	public Text txtStars;
	public Image imgGage;
	public Button btnGet;
	public GameObject StarPresentPanel;
	public GameObject[] PresentFrames;
	public GameObject effect;
	public bool bSelect = false;

	int nCurrStars;
	/// <summary>
	/// Rows are chapters (nStage - 1), and columns are reward tiers (the claim count). Both tables
	/// hold ten rows of three.
	/// </summary>
	int[,] star_present_ids = { { 9001, 9019, 9002 }, { 9001, 9003, 9020 }, { 9001, 9019, 9002 }, { 9001, 9003, 9020 }, { 9001, 9019, 9002 }, { 9001, 9003, 9020 }, { 9001, 9019, 9002 }, { 9001, 9003, 9020 }, { 9001, 9019, 9002 }, { 9001, 9003, 9020} };
	int[,] star_present_counts = { { 1000, 30, 10 }, { 2000, 10, 5 }, { 3000, 30, 20 }, { 4000, 20, 5 }, { 5000, 30, 30 }, { 6000, 30, 5 }, { 7000, 30, 40 }, { 8000, 40, 5 }, { 9000, 30, 50 }, { 10000, 50, 5} };
	int[] present_ids = new int[] {-1, -1, -1};
	int[] present_counts = new int[] {-1, -1, -1};

	void Awake() {
		instance = this;
		Init();
	}

	public override void Show() {
		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_StageStepSelect;

		Reflesh();

		base.Show();

		gameObject.GetComponent<PanelAnim>().Fire();

		StarPresentPanel.SetActive(false);
	}

	public void Reflesh() {
		bSelect = false;

		for (int i = 0; i < Steps.Length; i++) {
			Steps[i].GetComponent<StageStep>().Init(nStage, i + 1);
		}

		nCurrStars = 0;
		int nMaxStars = 30;
		for (int i = 0; i < 10; i++) {
			// Chapter 2 covers stages 11 to 20.
			int nStageOrder = (nStage - 1) * 10 + i + 1;

			nCurrStars += AppData.GetStageStar(nStageOrder);
		}

		float fPercent = (float)nCurrStars / (float)nMaxStars;
		// The full gauge width in UI units. For example, 15 of 30 stars gives a width of 187.15.
		float fWidth = 374.3f;

		txtTitle.text = strTitle;
		txtStars.text = string.Format("{0}/{1}", nCurrStars, nMaxStars);
		imgGage.GetComponent<RectTransform>().sizeDelta = new Vector2(fWidth * fPercent, 14);

		int nGetCount = AppData.GetStarPresentCount(nStage) - 1 + 1;
		present_ids = new int[] {-1, -1, -1};
		present_counts = new int[] {-1, -1, -1};

		bool bEnableGet = false;

		// The next tier needs (claimed + 1) * 10 stars; with one claimed and 22 stars, the 20
		// reward can be taken.
		// Show calls this while the popup is still hidden, so the label is looked up among inactive children too.
		if ((nGetCount + 1) * 10 <= nCurrStars) {
			bEnableGet = true;
			btnGet.GetComponentInChildren<Text>(true).text = string.Format("{0}  {1}", ((nGetCount + 1) * 10), LocalizedDiscription.GetDiscript("disc_ArcPresent_Get"));
		} else {
			// No tier can be claimed. Example: if all three are claimed at 30 stars, 30 / 10 = 3
			// clamps to 2, so the label shows 30. With 7 stars it shows 10.
			int nTextNum = Mathf.Clamp(nCurrStars / 10, 0, 2);
			btnGet.GetComponentInChildren<Text>(true).text = string.Format("{0}  {1}", ((nTextNum + 1) * 10), LocalizedDiscription.GetDiscript("disc_ArcPresent_Get"));
		}
		
        

	   // Reward icons stay hidden until a claim fills the first frame.
	   for (int i = 0; i < PresentFrames.Length; i++)
       {
            GameObject gRewardIcon = PresentFrames[i].transform.Find("icon").gameObject;
            GameObject gRewardCnt = PresentFrames[i].transform.Find("cnt").gameObject;

            gRewardIcon.SetActive(false);
            gRewardCnt.SetActive(false);
        }

        btnGet.interactable = bEnableGet;
	}

	public void OnBtnGetStarPresent() {
		StarPresentPanel.SetActive(true);

		int nGetCounut = AppData.GetStarPresentCount(nStage);
		int nCount = nGetCounut - 1 + 1;

		int nIdx = 0;
		int nValue = (nCount + 1) * 10;
		GameObject gRewardIcon = PresentFrames[nIdx].transform.Find("icon").gameObject;
		GameObject gRewardCnt = PresentFrames[nIdx].transform.Find("cnt").gameObject;

		// The same tier test as in Reflesh. If it fails, the count is written back unchanged.
		if (nValue <= nCurrStars) {
			present_ids[nCount] = star_present_ids[nStage - 1, nCount];
			present_counts[nCount] = star_present_counts[nStage - 1, nCount];
		
			gRewardIcon.SetActive(true);
			gRewardCnt.SetActive(true);
		
			gRewardIcon.GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(string.Format("{0}", present_ids[nCount]));
			gRewardCnt.GetComponent<Text>().text = string.Format("{0}", present_counts[nCount]);

			GetStarPresent(present_ids[nCount], present_counts[nCount]);

			nGetCounut++;
		}
		AppData.SetStarPresentCount(nStage, nGetCounut);

		AppData.Save();
	}

	public void OffStarPresentPopup() {
		Reflesh();

		StarPresentPanel.SetActive(false);

		MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_YouGotIt"), null, null, true);
	}

	public void GetStarPresent(int _id, int _count) {
		// Ids below nCoinID, and ids not listed here, change nothing.
		if (_id >= ItemData.nCoinID) {
			if (_id.Equals(ItemData.nCoinID)) {
				AppData.nCoin += _count;
			} else if (_id.Equals(ItemData.nLoonID)) {						//루온
				AppData.nRoon += _count;
			} else if (_id.Equals(ItemData.nPetRStone)) {					//펫 슬롯 확장석
				AppData.nRevolutionStone += _count;
			} else if (_id.Equals(ItemData.nStatusLoon_Lv1) 
				|| _id.Equals(ItemData.nStatusLoon_Lv2) 
				|| _id.Equals(ItemData.nStatusLoon_Lv3)) {			//히든돌 보상일 경우 아무 처리도 안함 -> 우편함이 알아서 처리해줌.

			} else if (_id.Equals(ItemData.nRnd_Weapon)) {			//무기석
				AppData.nWeaponCard += _count;
			} else if (_id.Equals(ItemData.nRnd_Cloth)) {			//방어구석
				AppData.nClothCard += _count;
			} else if (_id.Equals(ItemData.nRubyID)) {				//루비
				AppData.nRuby += _count;
			} else if (_id.Equals(ItemData.nStatusPointID)) {		//스텟포인트
				AppData.nStatusPoint += _count;
			} else if (_id.Equals(ItemData.nRnd_Cloth_Normal)) {	//방어구석(노말)
				AppData.nClothNormalCard += _count;
			} else if (_id.Equals(ItemData.nRnd_Weapon_Normal)) {	//무기석(노말)
				AppData.nWeaponNormalCard += _count;
			}
		}
	}

	public override void Close() {
		base.Close();

		SoundManager.Instance.Play("bgm_lobi_01");
		SoundManager.Instance.Stop("bgm_stage_choice_01");

		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
	}

	public void OnBtnPrevStage() {
		// With nMaxStageNum at 100 there are ten chapters, so stepping back from 1 goes to 10. The
		// title number is zero-padded, so 3 becomes "03".
		int nStage = this.nStage - 1;
		if (nStage <= 0) {
			nStage = AppData.nMaxStageNum / 10;
		}
		strTitle = string.Format("关卡 {0:00}. {1}", nStage, LocalizedDiscription.GetDiscript(string.Format("disc_Stage_Step_Title_{0}", nStage)));

		this.nStage = nStage;
		Reflesh();
	}

	public void OnBtnNextStage() {
		int nStage = this.nStage + 1;
		if (nStage > AppData.nMaxStageNum / 10) {
			nStage = 1; 
		}
		strTitle = string.Format("关卡 {0:00}. {1}", nStage, LocalizedDiscription.GetDiscript(string.Format("disc_Stage_Step_Title_{0}", nStage)));

		this.nStage = nStage;
		Reflesh();
	}
}
