/*
 * Drives one rewarded-video offer button. nType picks a reward key. Update redraws the
 * remaining-count text and a five-minute cooldown countdown each frame. OnBtnBuy starts a video,
 * and its completion callback, AD_Reward, grants the reward. The remaining count lives in
 * ObscuredPrefs under the key plus "_leave_count", and CustomADDateUser holds per-key view times;
 * AD_Reward updates both, so later Update frames pick up the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class ADCoinRuby : MonoBehaviour {
	
	/// <summary>
	/// Reward kind: 0 coin, 1 ruby, 2 petstone, 3 skill_lun. GetRewardStr maps any other value to
	/// an empty key.
	/// </summary>
	public int nType;
	void OnEnable()
	{
		// Update recomputes this flag from the count and the cooldown on the next frame, so this
		// only matters until then.
		transform.Find("btnBuy").GetComponent<CanvasGroup>().interactable = true;
	}
	
	// Update is called once per frame
	void Update () 
	{		
		var t = transform.Find ("timer");
		if (t == null)
			return;
		
		var txtTimer = t.GetComponent<Text> ();
		
		var strType = GetRewardStr ();
		var nAD_Count = ObscuredPrefs.GetInt (strType + "_leave_count");
		
		txtTimer.text = nAD_Count == 0? LocalizedDiscription.GetDiscript ("disc_RemainCountOver") : string.Format (LocalizedDiscription.GetDiscript ("disc_RemainRewardCount"),nAD_Count);
		var btnBuy = transform.Find ("btnBuy").GetComponent<CanvasGroup> ();

		// With no views left the button stays off and the over message stays up; otherwise the
		// cooldown check below may still turn it off.
		btnBuy.interactable = nAD_Count > 0;
		if (nAD_Count == 0)
			return;
		//5분 대기
		if (CustomADDateUser.Instance.IsVaild (strType))
			return;
		var dt_span = CustomADDateUser.Instance.GetSpan (strType);
		// Time left of the five-minute wait. For example, 3 min 20 s since the last view shows
		// 00:01:40. A span of five minutes or more gives zero or less, which keeps the count text
		// and leaves the button enabled.
		var dt_Rest = System.TimeSpan.FromMinutes (5) - dt_span;
		
		if (dt_Rest.TotalSeconds <= 0)
			return;
		
		txtTimer.text = string.Format ("{0} {1:00}:{2:00}:{3:00}",		
		                                LocalizedDiscription.GetDiscript ("disc_RemainTime") ,
		                                dt_Rest.Hours,
		                                dt_Rest.Minutes,
		                                dt_Rest.Seconds);
		btnBuy.interactable = false;
	}
	
	string GetRewardStr()
	{
		string strType = "";
		switch (nType) {
		case 0:
			strType = "reward_coin";
			break;
		case 1:
			strType = "reward_ruby";
			break;
		
		case 2:
			strType = "reward_petstone";
			break;
		case 3:
			strType = "reward_skill_lun";
			break;
		}
		
		return strType;
	}
	
	public void OnBtnBuy()
	{
		var strType = GetRewardStr ();
		
		if (ZYAdAggregate.instance.IsVideoAvaliable ("视频")) {
			var dt_span = CustomADDateUser.Instance.GetSpan (strType);
			
			if (CustomADDateUser.Instance.IsVaild (strType)) {
				ZYAdAggregate.instance.ShowVideo (AD_Reward, null, "视频");
			}
			else {
				// Outside the valid window, a video starts only once five minutes have passed
				// since the last view, matching the countdown in Update.
				if(dt_span.TotalMinutes >= 5)
				{
					ZYAdAggregate.instance.ShowVideo (AD_Reward, null, "视频");
				}
			}
		}
		else {
			SecMessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_AD_Find_Caution"));
		}
	}
	
	/// <summary>
	/// Callback passed to ShowVideo. It records the view first so the cooldown restarts, then
	/// grants the reward and lowers the remaining count.
	/// </summary>
	public void AD_Reward()
	{		
		var strType = GetRewardStr ();
		
		CustomADDateUser.Instance.View (strType);
		
		ArchiveDatas.dicArchiveParams ["viewadcount"]++;
		
		switch (nType) {
		case 0:
			{
				// Integer Random.Range excludes its upper bound, so coins range from 500 to 5000.
				var para = 500 + Random.Range(0, 4501);
				AppData.nCoin += para;
				AppData.Save ();
				
				SecMessagePopup.instance.ShowMsg (string.Format (LocalizedDiscription.GetDiscript ("disc_Coin_Get"),para));	
			}
			break;
		case 1:
			{
				// Range(9, 50) yields 9 to 49, so rubies range from 10 to 50.
				var para = 1 + Random.Range(9, 50);
				AppData.nRuby += para;
				AppData.Save ();
				
				SecMessagePopup.instance.ShowMsg (string.Format (LocalizedDiscription.GetDiscript ("disc_Ruby_Get"),para));	
			}
			break;
			
		case 2:
			{
				var para = 10;
				AppData.nRevolutionStone += para;
				
				CustomFlagUser.Instance.Counting (string.Format ("petstone_{0}",para));
				CustomFlagUser.Instance.Counting_Buy (string.Format ("petstone_{0}",para));
				
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.Save ();
				
				SecMessagePopup.instance.ShowMsg (string.Format (LocalizedDiscription.GetDiscript ("disc_Petstone_Get"),para));	
			}
			break;
			
		case 3:
			{
				var para = 5;
				AppData.nRoon += para;
				
				CustomFlagUser.Instance.Counting (string.Format ("skill_{0}",para));
				CustomFlagUser.Instance.Counting_Buy (string.Format ("skill_{0}",para));
				
				SoundManager.Instance.Play ("sfx_jem&stone_buy_01");
				AppData.Save ();
				
				SecMessagePopup.instance.ShowMsg (string.Format (LocalizedDiscription.GetDiscript ("disc_Skill_Lun_Get"),para));	
			}
			break;
		}
		
		// When this reaches 0, the next Update disables the button.
		var nAD_count = ObscuredPrefs.GetInt (strType + "_leave_count") - 1;
		ObscuredPrefs.SetInt (strType + "_leave_count", nAD_count);
	}
}
