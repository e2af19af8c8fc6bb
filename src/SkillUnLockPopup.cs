/*
 * Confirms and pays for a skill unlock in Roon, working with the shared SkillPopup. UnLock fills
 * in the name, cost and description and shows the panel. OnBtnBuy checks the prerequisite skill
 * and the balance, then sets the skill state to 1. Close and Cancel hide the panel; Cancel always
 * clears SkillPopup's selected icon and cursor, while Close does so only if the skill is still
 * locked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkillUnLockPopup : MonoBehaviour {

	public static SkillUnLockPopup instance;
	public Image icon;	//아이콘
	public Text txtName;	//스킬명
	public Text txtCost;	//루온
	public Text txtDisc;	//설명

	/// <summary>
	/// Runs after a successful purchase and before the popup closes. OnBtnBuy itself never calls
	/// AppData.Save.
	/// </summary>
	public Action procReflesh;	//언락 후 갱신
	public GameObject unlock;
	public GameObject select;

	string strName;
	int nCost = 0;

	void Awake() {
		instance = this;

		// strName is still null here, so Close skips SkillPopup and only hides the panel.
		Close();
	}

	public void UnLock(string _name, int _cost, string _disc, Action _reflesh) {
		gameObject.SetActive(true);

		strName = _name;
		nCost = _cost;

		txtName.text = LocalizedDiscription.GetDiscript(string.Format("disc_{0}", strName));
		txtCost.text = string.Format("{0}", nCost);
		txtDisc.text = LocalizedDiscription.GetDiscript(_disc);

		procReflesh = _reflesh;
	}

	public void RefleshAfterUnLock() {
		AppData.Save();

		SkillPopup.instance.RefleshData();
	}

	public void OnBtnBuy() {
		string strPrevSkill = SkillStates.dicPrevNext[strName][0];
		// The first entry in dicPrevNext is the prerequisite. The value "none" means the skill has
		// no prerequisite.
		if (strPrevSkill.Equals("none") || AppData.GetSkillState(strPrevSkill) >= 1) {
			if (AppData.nRoon - nCost >= 0) {
				AppData.SetSkillState(strName, 1);
				AppData.nRoon -= nCost;
				

				if (procReflesh != null) {
					procReflesh();
				}

				//히든 스텟 루온 삭감
				if (HiddenStatus.Instance.GetValue("skillloon_123") < 123) {
					// The cost is added to the "skillloon_123" counter only while it is below 123.
					// From then on, each purchase calls HiddenStatus.Reflesh instead and grants
					// any points it returns.
					HiddenStatus.Instance.AddValue("skillloon_123", nCost);
				} else {
					int nAddStatPoint = HiddenStatus.Instance.Reflesh();
					if (nAddStatPoint > 0) {
						AppData.nStatusPoint += nAddStatPoint;
					}
				}

				// The state is already 1, so Close keeps SkillPopup's selection for UnLockAnim.
				Close();

				SkillPopup.instance.UnLockAnim();
			} else {
				SkillPopup.instance.curSelIcon = null;
				SkillPopup.instance.cursor.SetActive(false);
				SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_SkillLoon_Caution"), Close, null, true);
			}
		} else {
			SkillPopup.instance.curSelIcon = null;
			SkillPopup.instance.cursor.SetActive(false);
			SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_PrevSkill_Caution"), Close, null, true);
		}
	}

	public void Close() {
		if (!string.IsNullOrEmpty(strName)) {
			if (AppData.GetSkillState(strName) == 0) {
				SkillPopup.instance.curSelIcon = null;
				SkillPopup.instance.cursor.SetActive(false);
			}
		}

		gameObject.SetActive(false);
	}

	public void Cancel() {
		SkillPopup.instance.curSelIcon = null;
		SkillPopup.instance.cursor.SetActive(false);

		gameObject.SetActive(false);
	}
}
