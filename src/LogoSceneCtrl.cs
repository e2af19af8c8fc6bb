/*
 * Startup scene. Awake fixes the frame rate at 30 and keeps the screen awake. Start initialises
 * AppData, then the custom flag and ad date stores, each with its Init calls made before Load. It
 * then registers purchase callbacks and starts LogoProc. LogoProc can fade the logo for three
 * seconds and then loads the "title" scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LogoSceneCtrl : MonoBehaviour {
    public Image imgLogo;
    public bool isShowLogo;

    // 最大公約数
    public int GCD(int _a, int _b) {
        // Euclid's method, for example GCD(12, 8) goes to GCD(8, 4), then GCD(4, 0), which returns
        // 4.
        if (_b <= 0)    return _a;
        else            return GCD(_b, _a % _b);
    }

    private void Awake() {
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void Start() {
        // AppData系の初期化
        AppData.InitData();

        // CustomFlag初期化・読み込み
        CustomFlagUser.Instance.Init_Common();
        CustomFlagUser.Instance.Init_Retention_Common();
        CustomFlagUser.Instance.Init_Retention_Stage();
        CustomFlagUser.Instance.Init_Retention_Buy();
        CustomFlagUser.Instance.Init_Retention_AD();

        CustomFlagUser.Instance.Load();

        // CustomADDate初期化・読み込み
        CustomADDateUser.Instance.Init();
        CustomADDateUser.Instance.Load();

        // コールバック登録
        InAppManager.InitPurchaseCallback();

        StartCoroutine(LogoProc());
    }

    IEnumerator LogoProc() {
        imgLogo.gameObject.SetActive(isShowLogo);

        if (isShowLogo) {
            float timer = 0F;
            Color col = imgLogo.color;
            SoundManager.Instance.Play("sfx_belneza_logo_01");

            while (timer < 3F) {
                // Alpha follows sin(timer): it peaks at 1 near 1.57 seconds and is about 0.14 when
                // the loop ends at 3 seconds.
                col.a = Mathf.Sin(timer);
                imgLogo.color = col;
                yield return new WaitForEndOfFrame();
                timer += Time.deltaTime;
            }
        }

        // Runs whether or not the logo was shown.
        SceneManager.LoadSceneAsync("title");
    }
}
