/*
 * Plays the end-of-fight banner for a world boss run, then reveals a result or failure board.
 * Result must be set before Show, because it picks the banner font and line sprites by index and
 * decides which animation Show starts: 0 for fail, 1 for clear. Both animations run at timeScale 1
 * and then pause the game with AppData.bPause and timeScale 0 once the buttons appear. GoMain and
 * Next undo that pause before loading the loading scene, with AppData.strNextScene as the
 * destination.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WorldBossResultMsgPopup : Popup
{
    public static WorldBossResultMsgPopup instance;
    public Sprite[] sprFont, sprLine;

    public List<GameObject> Lines = new List<GameObject>();
    public GameObject Box, ImgFont;

    public GameObject ResultBoard, FailBoard;
    public bool bNewRec;

    /// <summary>
    /// Index into sprFont and sprLine; assigning a value outside those arrays through Result
    /// throws.
    /// </summary>
    int nRet;
    public int Result
    {
        get
        {
            return nRet;
        }
        set
        {
            nRet = value;
            ImgFont.GetComponent<Image>().overrideSprite = sprFont[nRet];
            Lines.ForEach(obj =>
            {
                obj.GetComponent<Image>().overrideSprite = sprLine[nRet];
            });
        }
    }

    void Awake()
    {
        instance = this;
        Init();
    }

    public override void Show()
    {
        AppData.bClearProc = true;

        // Restores the collapsed starting layout, since a previous run's animation leaves the box
        // 720 high and the font moved up.
        ImgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Box.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 180);
        Lines.ForEach(obj =>
        {
            obj.SetActive(true);
        });

        ResultBoard.SetActive(false);
        FailBoard.SetActive(false);

        base.Show();

        // Any Result other than 0 or 1 shows the popup with no animation and no board.
        if (nRet == 0)
        {
            StartCoroutine(FailAnim());
        }
        else if (nRet == 1)
        {
            StartCoroutine(ClearAnim());
        }
    }

    IEnumerator FailAnim()
    {
        // Forces normal time so the WaitForSeconds calls below, which use scaled time, can elapse
        // even if the game was stopped.
        Time.timeScale = 1;
        ImgFont.SetActive(false);
        Box.SetActive(false);
        Lines.ForEach(obj =>
        {
            obj.SetActive(false);
        });

        yield return new WaitForSeconds(0.25f);

        ImgFont.SetActive(true);
        Box.SetActive(true);
        Lines.ForEach(obj =>
        {
            obj.SetActive(true);
        });

        // The banner holds for 2 seconds before the lines hide and the box expands.
        yield return new WaitForSeconds(2);

        Lines.ForEach(obj =>
        {
            obj.SetActive(false);
        });

        Vector2 startBox = new Vector2(1280, 180);
        Vector2 endBox = new Vector2(1280, 720);
        Vector2 startImg = new Vector2(0, 0);
        Vector2 endImg = new Vector2(0, 124);

        float timer = 0f;
        float mtimer = 0.15f;

        // Lerps over 0.15 s of scaled time. After 0.075 s, for example, the box is 1280x450 and
        // the font sits at y 62. The loop can end before t reaches 1, so the end values are set
        // after it.
        while (timer < mtimer)
        {
            Box.GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(startBox, endBox, timer / mtimer);
            ImgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(startImg, endImg, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        Box.GetComponent<RectTransform>().sizeDelta = endBox;
        ImgFont.GetComponent<RectTransform>().anchoredPosition = endImg;

        yield return new WaitForSeconds(0.15f);

        FailBoard.SetActive(true);
        GameObject btnMain = FailBoard.transform.Find("btnMain").gameObject;
        GameObject btnReStart = FailBoard.transform.Find("btnReStart").gameObject;
        GameObject btnAD = FailBoard.transform.Find("btnAD").gameObject;

        // Hidden here and shown 0.15 s later so the buttons appear after the board.
        btnMain.SetActive(false);
        btnReStart.SetActive(false);
        btnAD.SetActive(false);

        yield return new WaitForSeconds(0.15f);

        btnMain.SetActive(true);
        btnReStart.SetActive(true);
        btnAD.SetActive(true);

        // Waits one frame so the reactivated buttons get a frame at normal time before timeScale
        // drops to 0.
        yield return null;
        AppData.bPause = true;
        Time.timeScale = 0;
    }

    IEnumerator ClearAnim()
    {
        Time.timeScale = 1;
        ImgFont.SetActive(false);
        Box.SetActive(false);
        Lines.ForEach(obj =>
        {
            obj.SetActive(false);
        });

        yield return new WaitForSeconds(0.25f);

        ImgFont.SetActive(true);
        Box.SetActive(true);
        Lines.ForEach(obj =>
        {
            obj.SetActive(true);
        });

        yield return new WaitForSeconds(2);


        Lines.ForEach(obj =>
        {
            obj.SetActive(false);
        });

        Vector2 startBox = new Vector2(1280, 180);
        Vector2 endBox = new Vector2(1280, 720);
        Vector2 startImg = new Vector2(0, 0);
        // A clear moves the font to y 260, against 124 on failure.
        Vector2 endImg = new Vector2(0, 260);

        float timer = 0f;
        float mtimer = 0.15f;

        while (timer < mtimer)
        {
            Box.GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(startBox, endBox, timer / mtimer);
            ImgFont.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(startImg, endImg, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        Box.GetComponent<RectTransform>().sizeDelta = endBox;
        ImgFont.GetComponent<RectTransform>().anchoredPosition = endImg;

        yield return new WaitForSeconds(0.1f);

        ResultBoard.SetActive(true);

        // These children must exist under ResultBoard with exactly these names.
        GameObject txtPlayTime = ResultBoard.transform.Find("txtPlayTime").gameObject;
        GameObject line = ResultBoard.transform.Find("line").gameObject;
        GameObject txtTotalItem = ResultBoard.transform.Find("txtTotalItem").gameObject;

        GameObject btnMain = ResultBoard.transform.Find("btnMain").gameObject;
        GameObject btnReStart = ResultBoard.transform.Find("btnReStart").gameObject;
        GameObject btnNext = ResultBoard.transform.Find("btnNext").gameObject;
        GameObject imgREC = ResultBoard.transform.Find("imgREC").gameObject;

        txtPlayTime.SetActive(false);
        line.SetActive(false);
        txtTotalItem.SetActive(false);
        btnMain.SetActive(false);
        btnReStart.SetActive(false);
        btnNext.SetActive(false);
        imgREC.SetActive(false);

        yield return new WaitForSeconds(0.15f);

        // Play time and the new-record badge animate as separate coroutines while this one keeps
        // revealing rows every 0.15 s.
        StartCoroutine(TimeAnim(txtPlayTime));

        if (bNewRec)
            StartCoroutine(RecAnim(imgREC));

        yield return new WaitForSeconds(0.15f);

        line.SetActive(true);

        yield return new WaitForSeconds(0.15f);

        txtTotalItem.SetActive(true);

        yield return new WaitForSeconds(0.15f);

        btnMain.SetActive(true);
        btnReStart.SetActive(true);
        btnNext.SetActive(true);

        yield return null;
        AppData.bPause = true;
        Time.timeScale = 0;
    }

    IEnumerator TimeAnim(GameObject _time)
    {
        // The world boss scene's play time is the timer already run down.
        WorldBossSceneCtrl ctrl = GameObject.Find("WorldBossScene").GetComponent<WorldBossSceneCtrl>();

        float timer = 0f;
        float mtimer = 0.15f;

        float start = 0;
        // Counts up from 0 to the elapsed seconds over 0.15 s.
        float end = ctrl.fMaxTimer - ctrl.fCurrentTimer;

        float fPlayM, fPlayS;
        fPlayM = 0;
        fPlayS = 0;

        _time.SetActive(true);

        while (timer < mtimer)
        {
            var curTime = Mathf.Lerp(start, end, timer / mtimer);

            // The int casts truncate minutes and seconds, e.g. 135.7 s gives 2.26 min and 15.7 s,
            // shown as 02:15.
            fPlayM = curTime / 60;
            fPlayS = curTime % 60;
            _time.GetComponent<Text>().text = string.Format("게임 플레이 시간 : {0:00}:{1:00}", (int)fPlayM, (int)fPlayS);
            yield return null;
            timer += Time.deltaTime;
        }
        yield return null;
        // The exact final value is written after the loop, which may stop before reaching end.
        fPlayM = end / 60;
        fPlayS = end % 60;
        _time.GetComponent<Text>().text = string.Format("게임 플레이 시간 : {0:00}:{1:00}", (int)fPlayM, (int)fPlayS);
    }

    IEnumerator RecAnim(GameObject _REC)
    {
        // The badge slides in from x 1500 to x 100 at a fixed y over 0.15 s, then snaps to end.
        Vector2 start = new Vector2(1500, 181.2f);
        Vector2 end = new Vector2(100, 181.2f);

        _REC.SetActive(true);

        float timer = 0f;
        float mtimer = 0.15f;

        while (timer < mtimer)
        {
            _REC.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }

        _REC.GetComponent<RectTransform>().anchoredPosition = end;
    }

    public void GoMain()
    {
        // Clears the record flag and undoes the pause set at the end of the animations before
        // loading. The loading scene gets roby as its target through AppData.strNextScene.
        bNewRec = false;
        AppData.Save();
        AppData.bPause = false;
        Time.timeScale = 1;
        Close();

        AppData.strNextScene = "roby";
        SceneManager.LoadSceneAsync("loading");
    }

    public void ReStart()
    {
    }

    public void Next()
    {
        bNewRec = false;

        // Only a clear advances. After a failure this call only clears bNewRec, and the popup
        // stays open and paused.
        if (nRet == 1)
        {
            AppData.Save();
            AppData.bPause = false;
            Time.timeScale = 1;
            Close();

            AppData.strNextScene = "worldboss";
            SceneManager.LoadSceneAsync("loading");
        }
    }
}
