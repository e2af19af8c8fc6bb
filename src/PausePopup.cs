/*
 * Pause menu. Show stops the mode's background music, plays the pause sound, sets AppData.bPause
 * and sets Time.timeScale to 0. Close restarts the music and stops the pause sound, but it does
 * not unpause. Resume, Restart and GoMain clear bPause and restore timeScale 1 before Close;
 * Restart then loads "main" and GoMain loads "roby".
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;

public class PausePopup : Popup {

    public static PausePopup instance;
    public MainSceneCtrl main;

    // Use this for initialization	
    void Awake()
    {
        instance = this;    // Nhận popup vào instance

        Init(); // Khởi tạo ban đầu Canvas
    }

    public override void Show()
    {

        // Only normal mode and the two day-dungeon modes have their music stopped here; music in
        // other modes keeps playing.
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_Normal)
        {
            SoundManager.Instance.Stop(main.strBGM);
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {
            SoundManager.Instance.Stop("bgm_stage_01");
        }

        SoundManager.Instance.Play("sfx_stage_paused_01");

        base.Show();
        AppData.bPause = true;
        // A timeScale of 0 freezes scaled time until Resume, Restart or GoMain sets it back to 1;
        // Close alone leaves the game frozen.
        Time.timeScale = 0f;
    }

    public override void Close()
    {
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_Normal)
        {
            SoundManager.Instance.Play(main.strBGM);
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {
            SoundManager.Instance.Play("bgm_stage_01");
        }
        SoundManager.Instance.Stop("sfx_stage_paused_01");

        base.Close();
    }

    public void Resume()
    {
        AppData.bPause = false;
        Time.timeScale = 1f;

        Close();
    }

    public void Restart()
    {
        AppData.bPause = false;
        Time.timeScale = 1f;

        Close();
        // Close has just restarted the music, so it is stopped again before the scene loads.
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_Normal)
        {
            SoundManager.Instance.Stop(main.strBGM);
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {
            SoundManager.Instance.Stop("bgm_stage_01");
        }
        SceneManager.LoadSceneAsync("main");
    }

    public void GoMain()
    {
        // Sets the monster death sound back to volume 0.65 and reapplies the effect volumes before
        // leaving.
        SoundManager.Instance.SetOriginalVolume("sfx_mon_die_01", 0.65f);
        SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshSFXVolum();

        AppData.bPause = false;
        Time.timeScale = 1f;

        Close();

        // 배경음악 - 의도하지 않게 오른쪽 큰 맵에서 메인/계단감옥던전 연속 진입할 때 배경음 겹치는 문제 N-47 추가
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_Normal)
        {
            // Close has just restarted the music, so it is stopped again before loading "roby".
            SoundManager.Instance.Stop(main.strBGM);
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {
            SoundManager.Instance.Stop("bgm_stage_01");
        }

        SceneManager.LoadSceneAsync("roby");
    }
}
