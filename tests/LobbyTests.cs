// The lobby's popups (jobs L9-L14, L17, L18, S2, S3), run through the host in scene "roby" as a player clicks them.
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its own lobby with the private Lobby helper rather than GameRun.Lobby, so no
/// run passes through the story scene. GameRun's constructor puts back the static fields recorded
/// on the first run, so values such as AppData.nRuby set in one test start over in the next.
/// </summary>
public class LobbyTests
{
    // Logo wakes the managers, AppData.Load reads the (fresh) save as the title does, then the lobby loads.
    static GameRun Lobby()
    {
        var run = new GameRun().Start();
        // Gives the logo scene a few frames to run before the save is read; AppData.Load is then
        // invoked directly instead of passing through the title scene.
        run.Do("wait 0.2");
        run.Do("click AppData.Load");
        // Switches straight to the lobby scene, so unlike GameRun.Lobby this never waits for
        // "story" or the loading screen.
        run.Do("scene roby");
        run.Do("wait 0.1");
        AppData.liPosts.Clear();    // the day's check-in mail, when the lobby sends one
        // Writes the emptied mailbox back, so the tests that count posts start from none: L12
        // expects exactly three rows, L13 one present and L14 a single mail.
        run.Do("click PostBox.Save_Bin");
        return run;
    }

    /// <summary>
    /// First throws when no live component of type T has that name, so a renamed object fails the
    /// test here instead of as a null later on; if several share the name, whichever
    /// FindObjectsOfType returns first is used.
    /// </summary>
    static T Find<T>(string name) where T : Component =>
        Object.FindObjectsOfType<T>().First(c => c.name == name);

    /// <summary>
    /// A tenth of a second of frames lets the confirmation open before its enabled flag is asserted
    /// and its Ok pressed; used after each action that asks the player to confirm.
    /// </summary>
    static void Ok(GameRun run) { run.Do("wait 0.1"); Assert.True(MessagePopup.instance.bEnable); run.Do("click MessagePopup.OnBtnOk"); }

    [Fact]
    public void L9_Skills()
    {
        var run = Lobby();
        // Worked numbers for the asserts below: the unlock takes 10 runes (100 → 90), the level-up
        // another 10 (90 → 80), and the second skill slot costs 50 rubies (60 → 10).
        AppData.nRoon = 100; AppData.nRuby = 60;
        run.Do("click RobySceneCtrl.OnBtnSkill");
        Find<SkillButton>("FireBolt").OnBtnBuyMe();
        run.Do("click SkillUnLockPopup.OnBtnBuy");
        run.Do("wait 1.2");
        Assert.Equal(1, AppData.GetSkillState("FireBolt"));
        Assert.Equal(90, (int)AppData.nRoon);
        run.Do("click SkillPopup.SkillLevelup");
        Ok(run);
        Assert.Equal(2, AppData.GetSkillState("FireBolt"));
        Assert.Equal(80, (int)AppData.nRoon);
        run.Do("click SkillPopup.OnBtnCurrentSkillSlotReady");
        run.Do("click SkillSelectPopup.OnBtnBuyOrChangeSlot");
        Ok(run);
        Assert.True(AppData.bAddSkillSlot2);
        Assert.Equal(10, (int)AppData.nRuby);
        // Slot index 1 is the second slot, the one bought just above, which is why FireBolt is
        // then read back from strSkillSlot2.
        run.Do("click SkillSelectPopup.OnBtnSlot 1");
        run.Do("click SkillSelectPopup.OnBtnOk");
        Assert.Equal("FireBolt", (string)AppData.strSkillSlot2);
        Assert.False(SkillSelectPopup.instance.bEnable);
    }

    [Fact]
    public void Skills_Refused()
    {
        var run = Lobby();
        AppData.nRoon = 5;
        run.Do("click RobySceneCtrl.OnBtnSkill");
        run.Do("click SkillPopup.OnBtnPage 1");
        Find<SkillButton>("IceArrow").OnBtnBuyMe();     // IceBolt, before it, is not owned
        run.Do("click SkillUnLockPopup.OnBtnBuy");
        run.Do("wait 0.1");
        // The expected text is fetched from the same localized sheet the popup uses, so the check
        // holds in any system language.
        Assert.Equal(LocalizedDiscription.GetDiscript("disc_PrevSkill_Caution"), SecMessagePopup.instance.txtBody.text);
        run.Do("click SecMessagePopup.OnBtnOk");
        Find<SkillButton>("IceBolt").OnBtnBuyMe();      // 10 runes, 5 held
        run.Do("click SkillUnLockPopup.OnBtnBuy");
        run.Do("wait 0.1");
        Assert.Equal(LocalizedDiscription.GetDiscript("disc_SkillLoon_Caution"), SecMessagePopup.instance.txtBody.text);
        // Neither refusal changes anything: both skills stay at state 0 and the 5 runes are
        // untouched.
        Assert.Equal(0, AppData.GetSkillState("IceBolt"));
        Assert.Equal(0, AppData.GetSkillState("IceArrow"));
        Assert.Equal(5, (int)AppData.nRoon);
    }

    [Fact]
    public void L10_StatPoints()
    {
        var run = Lobby();
        // Two points cover only two of the three clicks: attack and HP each take one step, and the
        // critical click finds 0 left.
        AppData.nStatusPoint = 2;
        run.Do("click RobySceneCtrl.OnBtnUserInfo");
        run.Do("click UserInfomationPopup.OnUpAPStep");
        run.Do("click UserInfomationPopup.OnUpHPStep");
        run.Do("click UserInfomationPopup.OnUpCPStep");     // no point left: nothing happens
        Assert.Equal(0, (int)AppData.nStatusPoint);
        Assert.Equal(1, (int)AppData.nStatusAttackPointStep);
        Assert.Equal(1, (int)AppData.nStatusHPStep);
        Assert.Equal(0, (int)AppData.nStatusCriticalStep);
        // The label reflects the remaining points, so it must end in ": 0" once both are spent.
        Assert.EndsWith(": 0", UserInfomationPopup.instance.txtHaveSP.text);
    }

    [Fact]
    public void L11_Upgrades()
    {
        var run = Lobby();
        // The first step costs 500 (1200 → 700); the second costs 1000, more than the 700 left, so
        // it is refused with a message and neither the step nor the coins change.
        AppData.nCoin = 1200;
        run.Do("click RobySceneCtrl.OnBtnUpgrade");
        var speed = Find<UpgradeButton>("RunSpeedStep");
        Assert.Equal("0/10", speed.txtStep.text);
        speed.OnBtnUpgrade();
        Assert.Equal(1, (int)AppData.nUpgradeRunSpeedStep);
        // The step is mirrored in dicSteps under the button's name as well as in its own field;
        // both must read 1.
        Assert.Equal(1, (int)AppData.dicSteps["RunSpeedStep"]);
        Assert.Equal(700, (int)AppData.nCoin);
        Assert.Equal("1/10", speed.txtStep.text);
        speed.OnBtnUpgrade();                               // the next step costs 1000
        Ok(run);
        Assert.Equal(1, (int)AppData.nUpgradeRunSpeedStep);
        Assert.Equal(700, (int)AppData.nCoin);
    }

    [Fact]
    public void L12_Mail()
    {
        var run = Lobby();
        // Each present is written as code+count and ended by "/"; the Gift's two pairs carry the
        // 500 and 5 that come back below as coins and rubies.
        run.Do("click AppData.SendPost_LocalToLocal Gift 9001+500/9019+5/");
        run.Do("click AppData.SendPost_LocalToLocal Runes 9002+3/");
        run.Do("click AppData.SendPost_LocalToLocal Sword 1+1/");
        run.Do("click PostBox.Save_Bin");                  // as every sender does
        run.Do("click RobySceneCtrl.OnPostBox");
        var rows = PostBoxPopup.instance.contents.GetComponentsInChildren<PostContent>();
        Assert.Equal(3, rows.Length);
        // CheckThis on a single row receives only that post, so the runes and the sword are still
        // waiting afterwards.
        rows.First(r => r.post.strBody == "Gift").CheckThis();
        Assert.Equal(500, (int)AppData.nCoin);
        Assert.Equal(5, (int)AppData.nRuby);
        run.Do("wait 0.1");
        run.Do("click PostBoxPopup.OnAllGet");              // the sword stays: all-get skips equipment
        run.Do("wait 0.1");
        Assert.Equal(3, (int)AppData.nRoon);
        Assert.Equal(new[] { "Sword" }, AppData.liPosts.Values.Where(p => !p.bRecv).Select(p => p.strBody));
        var sword = PostBoxPopup.instance.contents.GetComponentsInChildren<PostContent>().Single();
        int cells = ItemStates.liInven.Count;
        // Capacity is set to exactly the cells the current bag splits into, so no cell is free and
        // the sword is refused; four more cells then leave room for it.
        AppData.nInventoryCapacity = ItemStates.Instance.GetDivCell_InventoryList(ItemStates.liInven).Count;   // a full bag refuses it
        sword.CheckThis();
        Assert.False(sword.post.bRecv);
        Assert.Equal(cells, ItemStates.liInven.Count);
        AppData.nInventoryCapacity += 4;
        sword.CheckThis();
        Assert.True(sword.post.bRecv);
        Assert.Contains(ItemStates.liInven, c => c.nID == 1);
        // Three swords take one cell, so one free cell is room enough.
        run.Do("click AppData.SendPost_LocalToLocal Swords 1+3/");
        run.Do("click PostBox.Save_Bin");
        // The popup is already open and was drawn before this mail arrived, so its rows are
        // rebuilt before the new one is looked up.
        PostBoxPopup.instance.Reflesh();
        // Exactly one free cell: the three swords stack into that single cell, received as one
        // entry with nCount 3.
        AppData.nInventoryCapacity = ItemStates.Instance.GetDivCell_InventoryList(ItemStates.liInven).Count + 1;
        var swords = PostBoxPopup.instance.contents.GetComponentsInChildren<PostContent>().Single(r => r.post.strBody == "Swords");
        swords.CheckThis();
        Assert.True(swords.post.bRecv);
        Assert.Contains(ItemStates.liInven, c => c.nID == 1 && c.nCount == 3);
    }

    [Fact]
    public void L13_Achievement()
    {
        var run = Lobby();
        // Ten boss kills meets achievement 1, which puts it in state 1 (ready to claim); claiming
        // moves it to 2, and the second click adds no second mail.
        ArchiveDatas.dicArchiveParams["bosskill"] = 10;
        run.Do("click RobySceneCtrl.OnBtnArchive");
        var row = Object.FindObjectsOfType<ArchiveContent>().First(a => a.nID == 1);
        Assert.Equal(1, row.arc.nState);
        row.OnBtnGetPresent();
        row.OnBtnGetPresent();                              // claimed once only
        Assert.Equal(2, ArchiveDatas.dicArchs[1].nState);
        Assert.Equal(new[] { "9001+500/" }, AppData.liPosts.Values.Select(p => p.present));
        Assert.Equal(0, ArchiveDatas.dicArchs[2].nState);   // 20 boss kills: not yet
    }

    [Fact]
    public void L14_Coupon()
    {
        var run = Lobby();
        run.Do("click RobySceneCtrl.OnBtnSetting");
        run.Do("click CouponPopup.Show");
        var coupon = SettingPoup.instance.coupon;
        // A wrong number leaves the error text; the good number is then entered with a trailing
        // newline, which must still match.
        coupon.iptCoupon.text = "1111";
        run.Do("click CouponPopup.OnBtnOk");
        Assert.Equal("잘못된 쿠폰번호입니다.", coupon.txtAsk.text);
        coupon.iptCoupon.text = "2844\n";
        run.Do("click CouponPopup.OnBtnOk");
        Assert.Equal("쿠폰번호 입력 성공!", coupon.txtAsk.text);
        run.Do("click CouponPresentPopup.OnBtnOk");
        Assert.Equal(1, CouponDB.GetState("2844"));
        // The rewards ended on 2019-06-30 (GameTime): the mail is sent empty.
        Assert.Equal(new[] { "" }, AppData.liPosts.Values.Select(p => p.present));
        // The same number entered again gives the used-coupon text and sends no second mail, so
        // the mailbox still holds one post.
        run.Do("click CouponPopup.OnBtnOk");
        Assert.Equal("사용한 쿠폰번호입니다.", coupon.txtAsk.text);
        Assert.Single(AppData.liPosts);
    }

    [Fact]
    public void L17_Nickname()
    {
        var run = Lobby();
        // A rename costs 100 rubies (150 → 50), and none of the refused names below takes any.
        AppData.nRuby = 150;
        run.Do("click RobySceneCtrl.OnBtnUserInfo");
        run.Do("click UserInfomationPopup.OnBtnChangeNick");     // presses the shop's rename slot (its onClick)
        Ok(run);
        run.Do("wait 0.1");
        Assert.True(NicknameChangePopup.instance.bEnable);
        // Too short, a space, a listed word (masked while typed, so "*" is refused), one in capitals (BadWords).
        foreach (string bad in new[] { "abc", "my name", "xXshitXx", "xXSHITXx" })
        {
            NicknameChangePopup.instance.iptNick.text = bad;
            run.Do("click NicknameChangePopup.OnBtnCreate");
            // Each bad name leaves the caution popup in state 0, and its Ok only closes it; the
            // rubies are checked after the loop to show nothing was charged.
            Assert.Equal(0, NicknameChangeCautionPopup.instance.nState);
            run.Do("click NicknameChangeCautionPopup.OnBtnOk");
        }
        Assert.Equal(150, (int)AppData.nRuby);
        NicknameChangePopup.instance.iptNick.text = "Merlin";
        run.Do("click NicknameChangePopup.OnBtnCreate");
        // With a valid name the Ok confirms the change, closes the rename popup and takes the
        // rubies.
        run.Do("click NicknameChangeCautionPopup.OnBtnOk");
        Assert.Equal("Merlin", (string)AppData.strNickName);
        Assert.Equal(50, (int)AppData.nRuby);
        Assert.False(NicknameChangePopup.instance.bEnable);
    }

    [Fact]
    public void L18_Settings()
    {
        var run = Lobby();
        run.Do("click RobySceneCtrl.OnBtnSetting");
        run.Do("click SettingPoup.OnBtnTab 1");
        run.Do("click SettingPoup.OnBtnSFX");
        run.Do("click SettingPoup.OnBtnBGM");
        run.Do("click SettingPoup.OnBtnPushOff");
        run.Do("click SettingPoup.OnBtnMovablePad");
        Assert.False(AppData.bSFX); Assert.False(AppData.bBGM); Assert.False(AppData.bPush); Assert.True(AppData.bMoveVPad);
        // Switching a sound off drives every clip of that kind to volume 0; turning SFX back on
        // below restores that clip's own 0.4, not a shared level.
        Assert.Equal(0f, SoundManager.Instance.GetVolume("sfx_button_basic_01"));
        Assert.Equal(0f, SoundManager.Instance.GetVolume("bgm_lobi_01"));
        Assert.Equal("关", SettingPoup.instance.btnSFX.GetComponentInChildren<Text>().text);
        run.Do("click SettingPoup.OnBtnSFX");
        Assert.Equal(0.4f, SoundManager.Instance.GetVolume("sfx_button_basic_01"));
        AppData.nCoin = 500;
        ObscuredPrefs.SetInt("SpecialDayCount", 3);             // three days of the special check-in
        // The data reset clears the coins and also the special check-in count kept in
        // ObscuredPrefs, outside AppData.
        run.Do("click RobySceneCtrl.OnBtnDataReset");
        Assert.Equal(0, (int)AppData.nCoin);
        Assert.Equal(0, ObscuredPrefs.GetInt("SpecialDayCount"));   // the special check-in starts over
    }

    [Fact]
    public void S2_LocalizedText()
    {
        var run = Lobby();
        run.Do("click RobySceneCtrl.OnBtnUserInfo");
        run.Do("wait 0.1");
        // The system language is English: the sheet's English column, set on the labels at Start, in that language's size
        Assert.Equal("Status Point", Find<Text>("txtStatusTitle").text);
        Assert.Equal("<color=#ffcc00>Critical</color>", Find<Text>("txtCriticalTitle").text);
        Assert.Equal(18, Find<Text>("txtCriticalTitle").fontSize);
        Assert.Equal("Attack / Critical / HP", Find<Text>("txtStepsTitle").text);
        Assert.Equal("userinfo_title_eng", Find<Image>("imgTitle").overrideSprite.name);   // and its own picture, where it stands
        Assert.Equal(new Vector2(0, 300), Find<RectTransform>("imgTitle").anchoredPosition);
        // Passing a language type reads that column whatever the system language; an unknown key
        // returns the literal "can't find key" instead of throwing.
        Assert.Equal("KO Status Point", LocalizedDiscription.GetDiscript("disc_StatusPoint", LocalizedDiscription.Local_Type.Local_Kor));
        Assert.Equal("can't find key", LocalizedDiscription.GetDiscript("disc_NoSuchKey"));

        // The language must be set before the second lobby is built, since labels take their text
        // at Start; the finally puts English back even when an assert fails, because the other
        // tests expect English labels.
        Application.systemLanguage = SystemLanguage.ChineseSimplified;   // a Chinese system: the ChS column
        try
        {
            run = Lobby();
            run.Do("click RobySceneCtrl.OnBtnUserInfo");
            run.Do("wait 0.1");
            Assert.Equal("ZH Status Point", Find<Text>("txtStatusTitle").text);
            Assert.Equal("ZH Attack / ZH Critical / ZH HP", Find<Text>("txtStepsTitle").text);
            Assert.Equal("userinfo_title_chs", Find<Image>("imgTitle").overrideSprite.name);
            // The Chinese title picture stands 10 units higher than the English one (310 against
            // 300).
            Assert.Equal(new Vector2(0, 310), Find<RectTransform>("imgTitle").anchoredPosition);
        }
        finally { Application.systemLanguage = SystemLanguage.English; }
    }

    [Fact]
    public void S3_Sound()
    {
        var run = Lobby();
        // Looks up the AudioSource by its clip's name; First throws if the manager has no source
        // for that clip.
        AudioSource Source(string clip) => SoundManager.Instance.GetComponents<AudioSource>().First(s => s.clip.name == clip);
        Assert.True(Source("bgm_lobi_01").isPlaying);      // the lobby's music, from RobySceneCtrl.Start
        run.Do("click RobySceneCtrl.OnBtnSkill");
        // Opening the skill shop swaps the lobby music for the shop's own, each at its own volume.
        Assert.False(Source("bgm_lobi_01").isPlaying);
        Assert.True(Source("bgm_skillshop_01").isPlaying);
        Assert.Equal(0.7f, SoundManager.Instance.GetVolume("bgm_skillshop_01"));
        Assert.Equal(1f, SoundManager.Instance.GetVolume("sfx_stat_up_01"));
        // Stop is addressed by clip name and must leave that source silent.
        SoundManager.Instance.Stop("bgm_skillshop_01");
        Assert.False(Source("bgm_skillshop_01").isPlaying);
    }
}
