// Stage play (jobs F9-F12) through the host: the game boots, then joins "main" with AppData.nCurrentStageNum set,
// as StageStep.PlayStage does; the player's own auto mode and the HUD, clear, fail and pause handlers are clicked.
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class StageTests
{
    static GameRun Stage(int stage, int hpStep = 0, int pet = -1)
    {
        var run = new GameRun().Start();
        run.WaitFor("loading", 10f);
        AppData.nCurrentStageNum = stage;
        AppData.nStatusHPStep = hpStep; // -74 leaves the player 1 HP (25 + 50 of the cloth - 74)
        AppData.nPet = pet;
        run.Do("scene main");
        run.Do("wait 0.5");
        return run;
    }

    static PlayerCtrl Player => AppData.FindPlayer().GetComponent<PlayerCtrl>();

    static void WaitUntil(GameRun run, System.Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += 0.5f) run.Do("wait 0.5");
        Assert.True(done());
    }

    [Fact]
    public void F9_StagePlay()
    {
        var run = Stage(1);
        var main = Object.FindObjectOfType<MainSceneCtrl>();
        Assert.Equal(3, main.nWantKillCount);
        run.Do("wait 3");
        Assert.Equal(2, main.Monsters.Count); // wave 1 of 2 spawned after its count
        run.Do("click MainSceneCtrl.OnBlinkCoolTimer"); // the HUD blink button
        Assert.Equal((int)SkillCooltime.STATE.COOL, main.skillbuttons[3].transform.parent.Find("Cool").GetComponent<SkillCooltime>().nState);
        run.Do("click MainSceneCtrl.OnOffAutoMode");
        Assert.True(AppData.bAutoMode && Player.bAuto);
        WaitUntil(run, () => Player.info.nCurrentKillCount >= 1, 8f);
        Assert.True(AppData.nGoldInStage >= 4); // a goblin's 5 coins x0.8
    }

    [Fact]
    public void ManualPlay_PadsAndEquippedPet()
    {
        var run = Stage(1, pet: 2000);
        run.Do("wait 3");
        run.Do("click VirtualPad_att.OnPointerDown"); // the attack pad, held
        run.Do("wait 1");
        Assert.True(AppData.nCurrentBasicAttackCount > 0);
        Assert.Contains(Object.FindObjectsOfType<FireDragonLv1PetCtrl>(), p => p.Player == Player.gameObject); // the pet fights along
    }

    [Fact]
    public void F10_StageClear()
    {
        var run = Stage(1);
        run.Do("click MainSceneCtrl.OnOffAutoMode");
        WaitUntil(run, () => ClearMsgPopup.instance.bEnable, 20f);
        run.Do("wait 3");
        Assert.Equal(100 + 3 * 4, (int)AppData.nCoin); // first clear + 3 goblins
        Assert.Equal(3, AppData.GetStageStar(1));
        Assert.Equal((int)SFM.STATE.CLEARD, AppData.GetStageState(1));
        Assert.Equal((int)SFM.STATE.ACTIVE, AppData.GetStageState(2));
        Assert.InRange(AppData.GetStageClearRec(1), 1f, 20f);
        Assert.Equal(0f, Time.timeScale);
        run.Do("click ClearMsgPopup.ReStart"); // replay stage 1: no first-clear bonus, same coins per goblin
        run.WaitFor("main", 10f);
        Assert.Equal(1, (int)AppData.nCurrentStageNum);
        WaitUntil(run, () => ClearMsgPopup.instance != null && ClearMsgPopup.instance.bEnable, 25f);
        Assert.Equal(112 + 12, (int)AppData.nCoin);
        run.Do("click ClearMsgPopup.GoMain");
        run.WaitFor("roby", 10f);
    }

    [Fact]
    public void F11_StageFail()
    {
        var run = Stage(1, -74);
        WaitUntil(run, () => FailMsgPopup.instance.bEnable, 15f);
        run.Do("wait 2");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1, Object.FindObjectOfType<MainSceneCtrl>().nDie);
        AppData.nRuby = 1;
        run.Do("click FailMsgPopup.RubyRestart"); // refused: 1 ruby
        Assert.True(MainSceneMessagePopup.instance.bEnable && FailMsgPopup.instance.bEnable);
        AppData.nRuby = 5;
        run.Do("click FailMsgPopup.RubyRestart");
        Assert.Equal(3, (int)AppData.nRuby);
        run.Do("wait 3.5"); // the 3-s unscaled revive count
        Assert.Equal(Player.info.fMaxHP, Player.info.fHP);
        Assert.False(AppData.bClearProc);
        run.Do("set AppData.bAutoMode false");
        Player.info.fHP = 0; // dies again
        WaitUntil(run, () => FailMsgPopup.instance.bEnable, 10f);
        run.Do("click FailMsgPopup.GoMain");
        run.WaitFor("roby", 10f);
    }

    [Fact]
    public void F12_Pause()
    {
        var run = Stage(1);
        run.Do("click PausePopup.Show");
        Assert.True(PausePopup.instance.bEnable && AppData.bPause);
        float t = Time.time;
        run.Do("wait 2");
        Assert.Equal(t, Time.time); // nothing moves while paused
        run.Do("click PausePopup.Resume");
        Assert.Equal(1f, Time.timeScale);
        run.Do("click PausePopup.Restart");
        run.Do("wait 0.5");
        Assert.Equal("main", run.Scene);
        AppData.nCoin = 777;
        run.Do("click PausePopup.Show");
        run.Do("quit"); // quitting saves
        Assert.Equal(777, ObscuredPrefs.GetInt("Coin"));
        Assert.Equal(AppData.LastPlay_Time, GameTime.Now, System.TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void C6_Traps()
    {
        // Stage 2 as its data builds it: lava burns (1 at once, 1 a second) and slows while the player stands in it
        var run = Stage(2);
        var p = Player;
        p.info.fHP = 5f;
        var lava = Object.FindObjectOfType<LavaTrap>();
        p.transform.position = lava.transform.position + new Vector3(-0.7f, -0.7f, 0f);   // its corner, clear of the potion
        run.Do("wait 1.1");
        Assert.True((bool)p.info.bInLava && (bool)p.info.bSlow);
        Assert.Equal(p.info.fSlowModeSpeed, p.info.fRunSpeed);
        Assert.Equal(3f, (float)p.info.fHP);
        p.transform.position = new Vector3(-3f, -3f, 0f);
        run.Do("wait 1.1");
        Assert.False((bool)p.info.bInLava);
        Assert.Equal(p.info.fDefaultModeSpeed, p.info.fRunSpeed);
        Assert.Equal(3f, (float)p.info.fHP);
        var drink = Object.FindObjectOfType<HPDrink>();
        p.transform.position = drink.transform.position;   // the potion beside it heals, and is back 10 s later near where it was
        run.Do("wait 0.1");
        Assert.True(p.info.fHP > 3f);
        Assert.False(drink.GetComponent<BoxCollider2D>().enabled);
        p.transform.position = new Vector3(-3f, -3f, 0f);
        run.Do("wait 10");
        Assert.True(drink.GetComponent<BoxCollider2D>().enabled);

        // Stage 5: the wall thorn linked to the wooden wall shoots until three hits break that wall
        run = Stage(5);
        var thorn = Object.FindObjectOfType<WallThron>();
        var wood = Object.FindObjectOfType<WoodWallCtrl>();
        Assert.Same(wood.gameObject, thorn.ConnectObj);
        run.Do("wait 1");
        Assert.Contains(Object.FindObjectsOfType<WallThronBullet>(), b => b.gameObject.activeSelf);
        for (int i = 0; i < 3; i++) wood.CheckStateAndAction();   // a projectile's hit
        run.Do("wait 1");
        Assert.False(wood.gameObject.activeSelf);
        Assert.False(thorn.gameObject.activeSelf);
    }

    [Fact]
    public void BossStage_ClearsAfterTheBoss()
    {
        var run = Stage(10);
        run.Do("click MainSceneCtrl.OnOffAutoMode");
        WaitUntil(run, () => Object.FindObjectOfType<GoblinRoadCtrl>() != null, 10f);
        Assert.True(AppData.bBossAction); // first time: the cinematic plays
        WaitUntil(run, () => ClearMsgPopup.instance.bEnable, 60f);
        Assert.Equal(1, (int)ArchiveDatas.dicArchiveParams["bosskill"]);
        Assert.Equal(10f, HiddenStatus.Instance.GetValue("stage1-10"));   // the hidden keys by the stage as shown: 1-10
        Assert.Equal(1f, HiddenStatus.Instance.GetValue("boss5kill_1"));
    }
}
