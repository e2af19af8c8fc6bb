// The day dungeon (F13), the world boss (F14) and the tutorial replay (F15), entered from the lobby as a player does,
// and the day dungeon's entry rules. The 60 s run timers are inspector fields, set short here.
using UnityEngine;
using Xunit;

public class DungeonTests
{
    // Enters a day dungeon from its popup and fights in auto mode for the given seconds of its timer.
    static void DayRun(GameRun run, string mode, float seconds)
    {
        run.Do("click DayDungeonPopup.Show");
        run.Do("click DayDungeonPopup.OnBtnPlayDayDungeon_" + mode);
        run.WaitFor("daydungeon");
        run.Do("set DayDungeonSceneCtrl.fCurrentTimer " + seconds);
        run.Do("click PlayerCtrl.StartAutoStage");
        run.Do("wait " + (seconds + 6));
    }

    [Fact]
    public void F13_DayDungeon()
    {
        var run = GameRun.Lobby();
        int coin = AppData.nCoin;
        DayRun(run, "gold", 15);
        var scene = Object.FindObjectOfType<DayDungeonSceneCtrl>();
        Assert.True(DayDClearMsgPopup.instance.bEnable);
        Assert.Equal(ItemData.nCoinID, DayDClearMsgPopup.instance.nResultCodes[0]);
        int paid = DayDClearMsgPopup.instance.nResultCounts[0];
        Assert.True(paid >= 100 && paid % 100 == 0);
        Assert.True(AppData.nCoin >= coin + paid);
        run.Do("click DayDClearMsgPopup.GoMain");
        run.WaitFor("roby");
        Assert.Equal(new[] { 0, 1 }, AppData.nRemainDD);

        DayRun(run, "loon", 15);
        Assert.True(DayDClearMsgPopup.instance.bEnable);
        Assert.Equal(ItemData.nLoonID, DayDClearMsgPopup.instance.nResultCodes[0]);
        Assert.InRange((int)AppData.nRoon, 1, 10);
        Assert.True(AppData.fDamageToLoonGolem > 0);
        Assert.Equal(1, ArchiveDatas.dicArchiveParams["enterloon"]);
        run.Do("click DayDClearMsgPopup.GoMain");
        run.WaitFor("roby");
        Assert.Equal(Time.timeScale, 1f);
    }

    [Fact]
    public void DayDungeon_EntryRulesAndDeath()
    {
        var run = GameRun.Lobby();
        AppData.nRemainDD = new[] { 0, 0 };
        AppData.nRemainDD_AR = new[] { 1, 0 };
        AppData.nRuby = 40;
        run.Do("click DayDungeonPopup.Show");
        // No free run: the extra-run popup opens; 40 rubies are too few for the 50 it costs.
        run.Do("click DayDungeonPopup.OnBtnPlayDayDungeon_gold");
        Assert.True(DayDungeonPopup.instance.adrubypopup.activeSelf);
        run.Do("click DayDungeonPopup.OnBtnUsedRuby");
        Assert.Equal(40, (int)AppData.nRuby);
        Assert.Equal(1, AppData.nRemainDD_AR[0]);
        // No run of either kind left: refused.
        run.Do("click DayDungeonPopup.OnBtnPlayDayDungeon_loon");
        run.Do("wait 1");
        Assert.Equal("roby", run.Scene);
        // 50 rubies buy the extra run, which starts at once; a death there ends in the fail popup.
        AppData.nRuby = 60;
        run.Do("click DayDungeonPopup.OnBtnUsedRuby");
        Assert.Equal(10, (int)AppData.nRuby);
        Assert.Equal(new[] { 0, 0 }, AppData.nRemainDD_AR);
        AppData.strSkillSlot1 = "FireBolt";
        AppData.SetSkillState("FireBolt", 1);
        run.WaitFor("daydungeon");
        run.Do("wait 1");
        Assert.True(Object.FindObjectOfType<DayDungeonSceneCtrl>().bDontSkill);
        run.Do("set PlayerCtrl.info.nMP 10");
        run.Do("click DayDungeonSceneCtrl.CoolDown 0");         // a skill used: no "gold goblins without skills" here
        Assert.False(Object.FindObjectOfType<DayDungeonSceneCtrl>().bDontSkill);
        var player = Object.FindObjectOfType<DayDungeonSceneCtrl>().Player.GetComponent<PlayerCtrl>();
        player.info.fHP = player.info.fMaxHP * 0.2f;            // the low-HP heartbeat starts, and stops with the death
        run.Do("wait 0.2");
        player.info.fHP = 0;
        run.Do("wait 2");
        Assert.True(DayDFailMsgPopup.instance.bEnable);
        Assert.False(System.Array.Find(SoundManager.Instance.GetComponents<AudioSource>(), s => s.clip.name == "sfx_character_heartbeat_01").isPlaying);
        Assert.Equal(1, ArchiveDatas.dicArchiveParams["deathfromgoldgoblin"]);
        run.Do("click DayDFailMsgPopup.GoMain");
        run.WaitFor("roby");
    }

    [Fact]
    public void F14_WorldBoss()
    {
        var run = GameRun.Lobby();
        HiddenStatus.Instance.SetValue("wb_enter21", 20);      // the 21st entry clears this hidden achievement
        int points = AppData.nStatusPoint;
        run.Do("click RobySceneCtrl.OnSelectBattle");
        run.Do("click RobySceneCtrl.OnWorldBoss");
        run.WaitFor("worldboss");
        Assert.Equal("BlackDragon", AppData.strWorldBossName);
        run.Do("set WorldBossSceneCtrl.fCurrentTimer 12");
        run.Do("click PlayerCtrl.StartAutoStage");
        run.Do("wait 10");
        // The player's shots land on the boss.
        var boss = Object.FindObjectOfType<BlackDragonCtrl>();
        Assert.True(boss.info.fHP < boss.info.fMaxHP);
        run.Do("wait 9");
        // Surviving the timer is the win; the result board shows the time played.
        Assert.True(WorldBossResultMsgPopup.instance.bEnable);
        Assert.Equal(1, WorldBossResultMsgPopup.instance.Result);
        Assert.True(AppData.nStatusPoint > points);
        Assert.True(WorldBossResultMsgPopup.instance.ResultBoard.activeSelf);
        Object.FindObjectOfType<PlayerCtrl>().info.fHP = 0f;   // a death after the win shows no second result
        run.Do("wait 0.5");
        Assert.Equal(1, WorldBossResultMsgPopup.instance.Result);
        run.Do("click WorldBossResultMsgPopup.GoMain");
        run.WaitFor("roby");
    }

    [Fact]
    public void F15_Tutorial()
    {
        var run = GameRun.Lobby();
        int cloth = AppData.nCloth, weapon = AppData.nWeapon;
        run.Do("click SettingPoup.GoTutorial");
        run.WaitFor("tutorial");
        var tuto = Object.FindObjectOfType<TutorialSceneCtrl>();
        Assert.Equal("FireExplosion", AppData.strSkillSlot1);
        Assert.Equal(ItemData.nWeaponID + 21, (int)AppData.nWeapon);
        // Lesson 1: move 3 units with the pad.
        run.Do("wait 3");
        run.Do("click VirtualPad.OnDrag 1 0");
        run.Do("wait 1.7");
        run.Do("click VirtualPad.OnPointerUp");
        // Lesson 2: a goblin comes; the attack button kills it.
        run.Do("click VirtualPad_att.OnPointerDown");
        run.Do("wait 4");
        var mob = Object.FindObjectOfType<GoblinWrrCtrl>();
        Assert.NotNull(mob);
        for (int i = 0; i < 30 && mob.info.fHP > 0; i++) run.Do("wait 1");
        run.Do("click VirtualPad_att.OnPointerUp");
        Assert.True(mob.info.fHP <= 0);
        // Lesson 3: dash; lesson 4: the three skills in order.
        run.Do("wait 5");
        tuto.skillbuttons[3].onClick.Invoke();
        run.Do("wait 4");
        for (int i = 0; i < 3; i++)
        {
            tuto.skillbuttons[i].onClick.Invoke();
            run.Do("wait 3.5");
        }
        // The minimap and HP/MP lessons, then back to the lobby with the player's own gear.
        run.WaitFor("roby", 15f);
        Assert.Equal(AppData.MAIN_MODE.Main_Tutorial, AppData.ePrevMainMode);
        Assert.Equal(cloth, (int)AppData.nCloth);
        Assert.Equal(weapon, (int)AppData.nWeapon);
        Assert.Equal("", AppData.strSkillSlot1);
    }

    [Fact]
    public void Tutorial_Skip()
    {
        var run = GameRun.Lobby();
        int weapon = AppData.nWeapon;
        run.Do("click SettingPoup.GoTutorial");
        run.WaitFor("tutorial");
        run.Do("wait 2");
        run.Do("click Button[btnSkip].onClick.Invoke");      // the skip button ends it at once, the gear given back
        run.WaitFor("roby", 10f);
        Assert.Equal(weapon, (int)AppData.nWeapon);
        Assert.Equal("", AppData.strSkillSlot1);
    }
}
