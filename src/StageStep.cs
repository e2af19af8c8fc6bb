/*
 * Runs one stage-select button. Init shows the lock, clear mark, label and stars from saved data,
 * and PlayStage stores the chosen stage and fades to black while the loading scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StageStep : MonoBehaviour
{
	public GameObject Lock;
	public Text txtStage;
	public GameObject Clear;
	public int nStage;
	public GameObject[] Stars;
	GameObject effect;
	AsyncOperation async_op = null;

	public void Init(int _stage, int _step)
    {
		// Flattens stage and step into one number with ten steps per stage, so stage 3 step 4
		// gives 24.
		nStage = (_stage - 1) * 10 + _step;
		int nState = AppData.GetStageState(nStage);

		// State 0 is locked and state 2 is cleared; PlayStage accepts any state above 0.
		Lock.SetActive(nState == 0);
		Clear.SetActive(nState == 2);
		txtStage.text = string.Format("{0}-{1}", _stage, _step);

		effect = StageStepPopup.instance.effect; 

		int nSta = AppData.GetStageStar(nStage);

		for (int i = 0; i < 3; i++)
		{
			Stars[i].SetActive(i < nSta ? true : false);
		}
	}

	public void PlayStage()
    {
		// async_op and the popup's shared bSelect flag keep repeated taps from starting a second
		// load.
		if (AppData.GetStageState(nStage) > 0 && async_op == null)
		{
			if (!StageStepPopup.instance.bSelect)
			{
				StageStepPopup.instance.bSelect = true;
				float _dur = 1.0f;
				AppData.nCurrentStageNum = nStage;
				AppData.strNextScene = "main";
				AppData.Save();
				SoundManager.Instance.Stop("bgm_stage_choice_01");
				SoundManager.Instance.Play("sfx_game_in_01");

				AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_None;
				AppData.ePrevMainMode = AppData.MAIN_MODE.Main_Lobby;
				StartCoroutine(LoadStageScene(_dur));
			}
		}
    }

	IEnumerator LoadStageScene(float _dur)
	{
		float timer = 0;
		float speed = 90.0f;
		float mtimer = 90.0f;
		async_op = SceneManager.LoadSceneAsync("loading");
		async_op.allowSceneActivation = false;
		effect.SetActive(true);

		while (timer < mtimer)
		{
			yield return null;
			// timer gains 90 per second, so the alpha sin(timer°) rises from 0 to 1 in about one
			// second before the scene activates.
			timer += Time.deltaTime * speed;
			effect.GetComponent<Image>().color = new Color(0, 0, 0, Mathf.Sin(timer * Mathf.Deg2Rad));

		}
		async_op.allowSceneActivation = true;
	}
}
