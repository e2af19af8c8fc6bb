/*
 * Opens the stage selection list and resets every StageSelectButton under the scroll content.
 * Horizontal scrolling stays off until stage 20's state reaches 2; after that, the list starts at
 * the origin and can be scrolled. Closing switches the music back and returns the lobby to the
 * main state.
 */
using UnityEngine;
using UnityEngine.UI;

public class StagePopup : Popup {

	public static StagePopup instance;
	public ScrollRect scroll;

	void Awake() {
		instance = this;
		Init();
	}

	public override void Show() {
		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_StageSelect;

		for (int i = 0; i < scroll.content.childCount; i++) {
			GameObject gObject_Each = scroll.content.GetChild (i).gameObject;

			if (gObject_Each) {
                gObject_Each.GetComponent<StageSelectButton>().Init();
            }
		}

		if (AppData.GetStageState (20) < 2) {
			scroll.horizontal = false;
		} else {
			scroll.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			scroll.horizontal = true;
		}

        base.Show();
	}

	public void OnBtnClose() {
		Close();

		// The order of the calls is the reverse of StageStepPopup.Close.
		SoundManager.Instance.Stop("bgm_stage_choice_01");
		SoundManager.Instance.Play("bgm_lobi_01");

		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
	}
}
