/*
 * Styles a stage-select button from saved stage states and, when pressed, closes the stage popup
 * and opens the step popup for the group that holds its stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSelectButton : MonoBehaviour
{
	public int nCheckStage = 1;
	public int nPrevCheckStage = 1;

	public Sprite[] sprButton;
	public string strTitle = "";
	// Use this for initialization
	void Start ()
	{
		Init ();
	}

	public void Init()
	{
		if (nPrevCheckStage <= 10)
		{
			AppData.GetStageState (1);
		}
		else
		{
			AppData.GetStageState (nPrevCheckStage);
		}		

		// A previous stage of 1 or less counts as state 2, so the lock stays hidden; otherwise the
		// lock shows unless that stage's state is exactly 2.
		int nprev = (nPrevCheckStage > 1) ? AppData.GetStageState (nPrevCheckStage) : 2;
		int n = AppData.GetStageState (nCheckStage);

		// Index 1 takes the second Image found under this object; its two texts and its sprite
		// switch together on whether this stage's state is below 2.
		var image = gameObject.GetComponentsInChildren<Image> ()[1];
		var texts = image.gameObject.GetComponentsInChildren<Text> ();
		texts [0].color = (n < 2) ? colFnt[0] : colFnt[1];
		texts [1].color = (n < 2) ? colFnt[0] : colFnt[1];
		image.overrideSprite = (n < 2) ? sprButton [0] : sprButton [1];
		image.GetComponent<RectTransform> ().sizeDelta = image.overrideSprite.textureRect.size;

		LockMode.SetActive (!(nprev == 2));
	}

	Color[] colFnt = new Color[] {new Color (0 / 255f, 255 / 255f, 250 / 255f), new Color (255 / 255f, 186 / 255f, 0 / 255f)};

	public GameObject LockMode;
	
	public void OnBtnStageStep()
	{
		// Integer division groups the stages; e.g. stage 18 gives (9/10)+1 = 1 and stage 19 gives
		// (10/10)+1 = 2.
		var step = ((nCheckStage - 9) / 10) + 1;

		StagePopup.instance.Close ();

		StageStepPopup.instance.strTitle = string.Format("{0:00}. {1}", step, LocalizedDiscription.GetDiscript(string.Format("disc_Stage_Step_Title_{0}", step)));
		StageStepPopup.instance.nStage = step;
		StageStepPopup.instance.Show ();
	}
}
