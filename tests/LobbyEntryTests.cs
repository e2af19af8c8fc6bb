// The story and first nickname (F4), the lobby entry (F5), its auto-play (F6), reward box (F7) and stage select (F8),
// run through the host as a player meets them.
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests the player's path from first start to stage select by driving the host with commands, then
/// checking the game's static state and popups. Each test builds its own GameRun, which resets
/// engine objects and static fields and points the game at a new data folder, so tests share
/// nothing and run one at a time. The helpers chain: ToNickname reaches the nickname popup, Nick
/// submits a name, ToLobby accepts it and waits for "roby", and Again restarts on the same data
/// folder to act as a later launch.
/// </summary>
public class LobbyEntryTests
{
    // Logo to the story's nickname popup, the story skipped.
    static GameRun ToNickname()
    {
        // No data folder is given, so the run gets a new empty one and the game takes the
        // first-run path into the story.
        var run = new GameRun().Start();
        run.WaitFor("story");
        run.Do("click StorySceneCtrl.SkipFirstAnim");
        run.Do("click TutorialSkipPopup.OnBtnOK");
        // Runs a few frames so the nickname popup is up before Nick types into it.
        run.Do("wait 0.1");
        return run;
    }

    static int Nick(GameRun run, string nick)
    {
        run.Do("set InputField.text " + nick);
        run.Do("click NicknamePopup.OnBtnCreate");
        // The caution popup's nState is read right after the create click; the tests below treat 0
        // as a refused name and 1 as an accepted one.
        return NicknameCautionPopup.instance.nState;
    }

    static GameRun ToLobby()
    {
        var run = ToNickname();
        Nick(run, "Mage01");
        // Accepting the caution popup is what moves a first run on from "story" to the lobby.
        run.Do("click NicknameCautionPopup.OnBtnOk");
        run.WaitFor("roby");
        return run;
    }

    // A later start: logo, title, loading, lobby, with the last play two hours back.
    static GameRun Again(GameRun first)
    {
        first.Do("quit");
        // Written after the quit, which saves the game, so the next start reads a last play two
        // hours back.
        PlayerPrefs.SetString("LastPlayTime", DateTime.Now.AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss"));
        PlayerPrefs.Save();
        // Reusing DataDir means the restored static fields are loaded from the saved data rather
        // than starting a new player.
        var run = new GameRun(first.DataDir).Start();
        run.WaitFor("roby");
        return run;
    }

    /// <summary>
    /// activeSelf is the object's own flag, so a popup counts as shown even if a parent is
    /// inactive.
    /// </summary>
    static bool Shown(Popup p) => p.gameObject.activeSelf;

    [Fact]
    public void F4_Story()
    {
        var run = ToLobby();
        Assert.Equal("Mage01", AppData.strNickName);
        Assert.Equal("Mage01", ObscuredPrefs.GetString("NickName"));
        Assert.True(AppData.bTutorialSkip);
        Assert.Contains(AppData.liPosts.Values, p => p.present == "9019+10/9002+3/" && !p.bRecv);
    }

    [Fact]
    public void F4_NicknameChecks()
    {
        var run = ToNickname();
        // "a" is 1 letter and "abcdefghijklm" is 13; "abcdefghijkl" at 12 letters is accepted
        // below.
        Assert.Equal(0, Nick(run, "a"));
        Assert.Equal(0, Nick(run, "abcdefghijklm"));
        Assert.Equal(0, Nick(run, "ab.cd"));
        Assert.Equal(0, Nick(run, "ab cd"));
        // The first non-empty word of the comma-separated list, with an "x" in front and
        // upper-cased.
        string bad = Resources.Load<TextAsset>("Datas/sensitive").text.Split(',').First(w => w.Trim().Length > 0).Trim();
        Assert.Equal(0, Nick(run, "x" + bad.ToUpper()));   // unmasked (the mask is case-sensitive), BadWords refuses it
        // A refused name keeps the entry popup up, and nothing moves on.
        run.Do("click NicknameCautionPopup.OnBtnOk");
        Assert.True(Shown(NicknamePopup.instance));
        Assert.Equal(1, Nick(run, "abcdefghijkl"));
        // Even an accepted name leaves the run in "story" until the caution popup is confirmed.
        Assert.Equal("story", run.Scene);
    }

    [Fact]
    public void F5_LobbyEntry()
    {
        // A second start on saved data with a two-hour gap, which brings the check-in and
        // offline-gold popups.
        var run = Again(ToLobby());
        var roby = UnityEngine.Object.FindObjectOfType<RobySceneCtrl>();
        Assert.Equal("Player", roby.Player.tag);
        Assert.Equal(AppData.nCoin.ToString(), roby.txtCoin.text);
        Assert.True(roby.postcheck.activeSelf);     // the welcome post is unread
        // The special check-in, then the daily one, then the offline gold, each after the one before closes.
        Assert.True(Shown(SpecialDateCheckPopup.instance));
        Assert.False(Shown(DateCheckPopup.instance));
        run.Do("click SpecialDateCheckPopup.OnBtnClose");
        run.Do("wait 0.1");
        Assert.True(Shown(DateCheckPopup.instance));
        int posts = AppData.liPosts.Count;
        run.Do("click DateCheckPopup.OnBtnClose");
        run.Do("wait 0.1");
        // Closing the daily check-in delivers one post and marks the first day.
        Assert.Equal(posts + 1, AppData.liPosts.Count);
        Assert.Equal(1, (int)AppData.liDayChecks[0]);
        Assert.True(Shown(OffCoinPopup.instance));
        int coin = AppData.nCoin, gold = OffCoinPopup.instance.nGetCoin;
        // The offline gold is capped at 1200; a lower nMaxOffGoldCount caps it lower still.
        Assert.Equal(Math.Min(1200, (int)AppData.nMaxOffGoldCount), gold);
        run.Do("click OffCoinPopup.Close");
        Assert.Equal(coin + gold, (int)AppData.nCoin);
    }

    [Fact]
    public void F6_LobbyAutoPlay()
    {
        var run = ToLobby();
        var player = AppData.FindPlayer();
        int coin = AppData.nCoin;
        // Ten seconds of frames with no input, so any movement or coin comes from the lobby's own
        // auto-play.
        run.Do("wait 10");
        Assert.NotEqual(Vector3.zero, player.transform.position);
        Assert.True(AppData.nCoin > coin);
    }

    [Fact]
    public void F7_LobbyBox()
    {
        var run = ToLobby();
        var roby = UnityEngine.Object.FindObjectOfType<RobySceneCtrl>();
        // At most 480 waits of 0.25 s, so the walk has 120 s of game time to reach a box.
        for (int i = 0; i < 480 && !roby.LobbyBoxArea.activeSelf; i++) run.Do("wait 0.25");   // the walk comes by a box
        Assert.True(roby.LobbyBoxArea.activeSelf);
        int video = ObscuredPrefs.GetInt("LobbyBoxVideoCount");
        run.Do("click RobySceneCtrl.UnlockBox");
        Assert.Equal(video + 1, ObscuredPrefs.GetInt("LobbyBoxVideoCount"));
        run.Do("wait 2.1");
        var box = LobbyBoxPopup.instance;
        Assert.True(Shown(box));
        int gold = box.nCounts[0], ruby = box.nCounts[1], coin = AppData.nCoin, gem = AppData.nRuby;
        Assert.InRange(gold, 100, 499);
        Assert.InRange(ruby, 10, 49);
        run.Do("click LobbyBoxPopup.Close");
        run.Do("wait 1.1");
        // At least, not equal, because lobby drops may add coins during the wait; rubies must
        // match exactly.
        Assert.True(AppData.nCoin >= coin + gold);
        Assert.Equal(gem + ruby, (int)AppData.nRuby);
        Assert.False(Shown(box));
        run.Do("wait 0.5");
        Assert.False(roby.LobbyBoxArea.activeSelf);   // no box out until one respawns
    }

    [Fact]
    public void F8_StageSelect()
    {
        var run = ToLobby();
        AppData.SetStageStage(2, 2);
        AppData.SetStageStar(1, 3);
        run.Do("click RobySceneCtrl.OnBtnStart_Infinity");
        var popup = StageStepPopup.instance;
        Assert.True(Shown(popup));
        // Each step's Lock, Clear and Stars objects show the state set by the two AppData calls
        // above.
        StageStep[] steps = popup.Steps.Select(s => s.GetComponent<StageStep>()).ToArray();
        Assert.False(steps[0].Lock.activeSelf);
        Assert.True(steps[1].Clear.activeSelf);
        Assert.True(steps[2].Lock.activeSelf);
        Assert.True(steps[0].Stars[2].activeSelf);
        Assert.Equal("3/30", popup.txtStars.text);
        // Called directly rather than clicked, as a step's own button would.
        steps[0].PlayStage();
        run.WaitFor("main");
        Assert.Equal(1, (int)AppData.nCurrentStageNum);
    }

    [Fact]
    public void F8_StarRewardOnce()
    {
        var run = ToLobby();
        // Three stars on each of stages 1 to 4, 12 in all, is enough to make the star reward
        // claimable.
        for (int i = 1; i <= 4; i++) AppData.SetStageStar(i, 3);
        run.Do("click RobySceneCtrl.OnBtnStart_Infinity");
        Assert.True(StageStepPopup.instance.btnGet.interactable);
        int coin = AppData.nCoin;
        run.Do("click StageStepPopup.OnBtnGetStarPresent");
        Assert.Equal(coin + 1000, (int)AppData.nCoin);
        Assert.Equal(1, AppData.GetStarPresentCount(1));
        run.Do("click StageStepPopup.OffStarPresentPopup");
        Assert.False(StageStepPopup.instance.btnGet.interactable);
        run.Do("click StageStepPopup.OnBtnGetStarPresent");
        Assert.Equal(1, AppData.GetStarPresentCount(1));
        // The second claim adds nothing; up to 10 extra coins are allowed for lobby drops.
        Assert.InRange((int)AppData.nCoin, coin + 1000, coin + 1010);   // only lobby drops on top
        // A locked step does not start.
        StageStepPopup.instance.Steps[2].GetComponent<StageStep>().PlayStage();
        run.Do("wait 2");
        Assert.Equal("roby", run.Scene);
    }
}
