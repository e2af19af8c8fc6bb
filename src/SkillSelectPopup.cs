/*
 * Edits one of two three-skill presets for the skill slots through a working copy, strSave. Show
 * and OnBtnBuyOrChangeSlot load the copy from AppData slots 1-3 (nSlot 0) or 4-6 (nSlot 1). Slot
 * buttons place or clear the selected skill strName, depending on bEqMode. Only OnBtnOk writes the
 * copy back and saves, so closing any other way drops the edits. Reflesh redraws icons and buttons
 * from the copy and AppData, and most actions end by calling it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillSelectPopup : Popup {

	public static SkillSelectPopup instance;
	public GameObject SSPanel;

	public int nSlot = 0;	//0번, 1번 슬롯
	public Image[] imgIcon;
	public Text txtDis;
	public Button btnBuyOrChangeSlot;
	public Sprite none;
	public GameObject[] edges;
	public GameObject[] arrow;
	public GameObject btnAd;
	public Button btnEqOrUEq;
	public RobySceneCtrl roby;
	public string strName = "";

	/// <summary>
	/// True while slot taps place strName; false while they clear a slot. The edge objects mark
	/// this equip mode.
	/// </summary>
	bool bEqMode = true;

	/// <summary>
	/// Working copy of the three slot names for the preset chosen by nSlot; an empty string means
	/// an empty slot.
	/// </summary>
	string[] strSave = { "", "", "" };


	void Awake() {
		instance = this;
		Init();
	}

	public override void Show() {
		SSPanel.SetActive(true);
		// The position and z are reset on each Show, so the panel always opens centred on the
		// canvas plane.
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		Vector3 v = transform.position;
		v.z = 0;
		transform.position = v;

		if (nSlot == 0) {
			strSave[0] = AppData.strSkillSlot1;
			strSave[1] = AppData.strSkillSlot2;
			strSave[2] = AppData.strSkillSlot3;
		} else {
			strSave[0] = AppData.strSkillSlot4;
			strSave[1] = AppData.strSkillSlot5;
			strSave[2] = AppData.strSkillSlot6;
		}

		for (int i = 0; i < arrow.Length; i++) {
			arrow[i].SetActive(true);
		}

        Reflesh();
        base.Show();
	}

    public void RefleshText()
    {
        if (bEqMode)
        {
			txtDis.text = string.Format("{0}\n{1} {2}"
				, LocalizedDiscription.GetDiscript("disc_SlotTitle"), LocalizedDiscription.GetDiscript("disc_SetPreset"), (nSlot + 1));
            // The button switches modes, so in equip mode it shows the unequip label, and the
            // other way round.
            btnEqOrUEq.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_UnEquip");
        }
        else
        {
			txtDis.text = string.Format("{0}\n{1} {2}"
				, LocalizedDiscription.GetDiscript("disc_UnSlotTitle"), LocalizedDiscription.GetDiscript("disc_SetPreset"), (nSlot + 1));
            btnEqOrUEq.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_Equip");
        }
    }

	public void OnBtnClose() {
		SSPanel.SetActive(false);
		Close();
	}

	public void Reflesh() {
        var skills = new List<Sprite>(SkillStates.Instance.skillicons);

        // A sprite matches only if the lowercased slot name appears after its first character. An
        // empty slot gives IndexOf 0, finds nothing, and shows the none sprite.
        Sprite s1 = skills.Find(idx => {
            return idx.name.IndexOf(strSave[0].ToLower()) > 0;
        });

        Sprite s2 = skills.Find(idx => {
            return idx.name.IndexOf(strSave[1].ToLower()) > 0;
        });

        Sprite s3 = skills.Find(idx => {
            return idx.name.IndexOf(strSave[2].ToLower()) > 0;
        });


        imgIcon[0].overrideSprite = (s1 != null) ? s1 : none;
		imgIcon[1].overrideSprite = (s2 != null) ? s2 : none;
		imgIcon[2].overrideSprite = (s3 != null) ? s3 : none;

		if (btnBuyOrChangeSlot.GetComponentInChildren<Text>() != null) {
			// Before the second preset is bought, this button sells it; after that, it swaps
			// between the two presets.
			if (!AppData.bAddSkillSlot2) {
				//슬롯 구매
				btnBuyOrChangeSlot.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_AddPreset");
			} else {
				//슬롯 변경
				btnBuyOrChangeSlot.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_ChangePreset");
			}
		}

		if (AppData.bOpenSkillADSlot) {
			btnAd.SetActive(false);
		} else {
			btnAd.SetActive(true);
		}

		// Edges are only turned on here, never off, so leaving equip mode is handled in OnBtnUnEQ
		// and OnBtnSlot.
		if (bEqMode) {
			for (int i = 0; i < edges.Length; i++) {
				edges[i].SetActive(true);
			}
		}

        RefleshText();
    }

	public void OnBtnUnEQ () {
		if (bEqMode) {
			bEqMode = false;
			for (int i = 0; i < edges.Length; i++) {
				edges[i].SetActive(false);
			}
		} else {
			bEqMode = true;
			for (int i = 0; i < edges.Length; i++) {
				edges[i].SetActive(true);
			}
		}

        RefleshText();
    }

	public void OnBtnSlot(int _idx) {
		if (bEqMode) {
			SlotIn(_idx);
		} else {
			SlotOut(_idx);
		}

		// Runs after SlotIn or SlotOut. Both call Reflesh, which may have turned the edges back
		// on.
		for (int i = 0; i < edges.Length; i++) {
			edges[i].SetActive(false);
		}
	}

	public void OnBtnOk() {
		if (nSlot == 0) {
			AppData.strSkillSlot1 = strSave[0];
			AppData.strSkillSlot2 = strSave[1];
			AppData.strSkillSlot3 = strSave[2];
		} else {
			AppData.strSkillSlot4 = strSave[0];
			AppData.strSkillSlot5 = strSave[1];
			AppData.strSkillSlot6 = strSave[2];
		}

		AppData.Save();
		Reflesh();
		OnBtnClose();
	}

	/// <summary>
	/// Does nothing unless the skill's state is at least 1. It puts strName in slot _idx and clears
	/// it from the other two, so a skill fills at most one slot. Example: {"a","b",""} with strName
	/// "a" and _idx 2 becomes {"","b","a"}. Reflesh runs even when the skill is refused.
	/// </summary>
	public void SlotIn(int _idx) {
		if (bEqMode) {
			if (AppData.GetSkillState(strName) >= 1) {
				switch (_idx) {
					case 0:
						if (!strSave[0].Equals(strName)) {
							strSave[0] = strName;
						}

						if (strSave[1].Equals(strName)) {
							strSave[1] = "";
						}

						if (strSave[2].Equals(strName)) {
							strSave[2] = "";
						}
						break;
					case 1:
						if (strSave[0].Equals(strName)) {
							strSave[0] = "";
						}

						if (!strSave[1].Equals(strName)) {
							strSave[1] = strName;
						}

						if (strSave[2].Equals(strName)) {
							strSave[2] = "";
						}
						break;
					case 2:
						if (strSave[0].Equals(strName)) {
							strSave[0] = "";
						}

						if (strSave[1].Equals(strName)) {
							strSave[1] = "";
						}

						if (!strSave[2].Equals(strName)) {
							strSave[2] = strName;
						}
						break;
				}
			}

			Reflesh();
		}
	}

	/// <summary>
	/// _idx must be 0 to 2. Equip mode is restored only after Reflesh, so Reflesh does not turn the
	/// edges back on for this tap.
	/// </summary>
	public void SlotOut(int _idx) {
		if (!bEqMode) {
			strSave[_idx] = "";

			Reflesh();

			bEqMode = true;

            RefleshText();
        }
    }

	public void OnBuySkillSlot2() {
		MessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript("disc_AddPreset_Ask"), () => {
			// The second preset costs 50 rubies. The check and the charge run only if the player
			// confirms the message.
			if(AppData.nRuby - 50 >= 0)
			{
				AppData.nRuby -= 50;
				AppData.bAddSkillSlot2 = true;

				AppData.Save();

				Reflesh();
			}else{
				SecMessagePopup.instance.ShowMsg (LocalizedDiscription.GetDiscript ("disc_Ruby_Caution"), null, null, true);
			}
		}, null, false);
	}

	public void OnBtnBuyOrChangeSlot() {
		if (AppData.bAddSkillSlot2) {
			if (nSlot == 0) {
				nSlot = 1;
			} else {
				nSlot = 0;
			}

			// Switching presets reloads strSave from AppData, so any unsaved edits to the other
			// preset are lost.
			if (nSlot == 0) {
				strSave[0] = AppData.strSkillSlot1;
				strSave[1] = AppData.strSkillSlot2;
				strSave[2] = AppData.strSkillSlot3;
			} else {
				strSave[0] = AppData.strSkillSlot4;
				strSave[1] = AppData.strSkillSlot5;
				strSave[2] = AppData.strSkillSlot6;
			}

			Reflesh();
		} else {
			OnBuySkillSlot2();
		}
	}

	public override void Close() {
		base.Close();
	}

	public void OnBtnOpenSkillSlot() {
		if (!AppData.bOpenSkillADSlot) {
			// On Android and iOS the third slot opens through a rewarded video, and AD_Reward is
			// its completion callback. On other platforms the slot opens at once.
			if (Application.platform == RuntimePlatform.Android
				|| Application.platform == RuntimePlatform.IPhonePlayer) {
				MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ADSkillSlot_Ask"), () => {
					// If the ad quota check fails, nothing happens and no message is shown.
					if (CustomADDateUser.Instance.IsVaild("reward_openskillslot")) {
						if (ZYAdAggregate.instance.IsVideoAvaliable("视频")) {
							ZYAdAggregate.instance.ShowVideo(AD_Reward, null, "视频");
						} else {
							SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"), null, null, true);
						}
					}
				}, null, false);
			} else {
				OpenSkillSlot();
			}
		}
	}
	public void AD_Reward() {
		//AD 갱신
		CustomADDateUser.Instance.View("reward_openskillslot");

		OpenSkillSlot();
	}

	/// <summary>
	/// Persists the unlock before Reflesh, which hides the ad button once bOpenSkillADSlot is set.
	/// </summary>
	public void OpenSkillSlot() {		
		AppData.bOpenSkillADSlot = true;
		AppData.Save();

		SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_OpenSkillSlot3_Complete"), null, null, true);

		Reflesh();
	}
}
