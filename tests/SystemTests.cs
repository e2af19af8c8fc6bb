// The title's save check (F2), the save model (S1), hidden achievements (S4), check-ins (L15), offline gold (L16)
// and the table readers (S5).
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using UnityEngine;
using Xunit;

public class SystemTests
{
    [Fact]
    public void F2_Title()
    {
        // A fresh run with no save data opens the story scene, and strNextScene records that
        // choice; the second run reuses first.DataDir, so it reads what the lobby saved on entry.
        var first = new GameRun().Start();
        first.WaitFor("story");
        Assert.Equal("story", AppData.strNextScene);
        // The story ends (guest) and the lobby saves on entry.
        first.Do("click StorySceneCtrl.NextScene");
        first.WaitFor("roby");
        first.Do("quit");

        // With that save in place, the same data directory now sends the title straight to the
        // lobby, and the tutorial flag is false.
        var later = new GameRun(first.DataDir).Start();
        later.WaitFor("roby");
        Assert.Equal("roby", AppData.strNextScene);
        Assert.False(AppData.bTutorial);
    }

    /// <summary>
    /// Closing the help guide is what lets the check-in popups open; the one-second wait gives them
    /// time to mail their rewards before a test clicks anything.
    /// </summary>
    static GameRun ToLobby()
    {
        var run = GameRun.Lobby();
        run.Do("click RobySceneCtrl.HelpClose");   // the guide closed, the check-ins come
        run.Do("wait 1");
        return run;
    }

    // A saved date moved back, as a later day finds it.
    static void Earlier(TimeSpan span, params string[] keys)
    {
        // Each key gets the current time minus span in the "yyyy-MM-dd HH:mm:ss" form, so the next
        // run reads that date as that far in the past; Save flushes PlayerPrefs before the next
        // GameRun starts.
        foreach (string key in keys) PlayerPrefs.SetString(key, DateTime.Now.Subtract(span).ToString("yyyy-MM-dd HH:mm:ss"));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The match is on the exact present string, so "9001+3000/" and "9001+300/" count as different
    /// rewards.
    /// </summary>
    static bool Mailed(string present) => AppData.liPosts.Values.Any(p => p.present == present);

    [Fact]
    public void L15_CheckIns()
    {
        var first = ToLobby();
        Assert.True(Mailed("9001+3000/"));             // special check-in, day 1
        first.Do("click SpecialDateCheckPopup.OnBtnClose");
        first.Do("wait 0.5");
        first.Do("click DateCheckPopup.OnDoubleClick");   // daily, day 1, doubled by the ad
        Assert.True(Mailed("9001+2000/"));
        first.Do("quit");

        // All four date keys move back one day together, so the next start counts as a new day for
        // both the daily and the special check-in.
        Earlier(TimeSpan.FromDays(1), "DailyView_Once", "PrevCheckedDate", "SpecialDailyDate", "SpecialDailyStartDate");
        var next = new GameRun(first.DataDir).Start();
        next.WaitFor("roby");
        next.Do("wait 1");
        Assert.True(Mailed("9002+3/"));                // special, day 2
        next.Do("click SpecialDateCheckPopup.OnBtnClose");
        next.Do("wait 0.5");
        next.Do("click DateCheckPopup.OnBtnClose");
        Assert.True(Mailed("9002+1/"));                // daily, day 2
        Assert.Equal(2, (int)AppData.nCheck_Days);
        // Closing again the same day mails nothing more.
        int posts = AppData.liPosts.Count;
        // A second close on the same day must leave the post count unchanged.
        next.Do("click DateCheckPopup.OnBtnClose");
        Assert.Equal(posts, AppData.liPosts.Count);
    }

    [Fact]
    public void L16_OfflineGold()
    {
        var first = ToLobby();
        first.Do("click SpecialDateCheckPopup.OnBtnClose");
        first.Do("wait 0.5");
        first.Do("click DateCheckPopup.OnBtnClose");
        first.Do("quit");
        // The assertions expect 2500 minutes away to earn 25000 gold, so the payout is capped at
        // 20000 with 5000 left over.
        Earlier(TimeSpan.FromMinutes(2500), "LastPlayTime");   // 25000 gold, the cap 20000
        var later = new GameRun(first.DataDir).Start();
        later.WaitFor("roby");
        later.Do("wait 1");
        Assert.Equal(20000, OffCoinPopup.instance.nGetCoin);
        Assert.Equal(5000, OffCoinPopup.instance.nOverCoin);

        AppData.nRuby = 0;
        later.Do("click OffCoinPopup.OnOffUpgrade");
        // With zero rubies the upgrade is refused, so the cap stays at 20000.
        later.Do("click OffCoinUpgradePopup.OnBtnOk");      // refused: no rubies
        Assert.Equal(20000, (int)AppData.nMaxOffGoldCount);
        AppData.nRuby = 60;
        later.Do("click OffCoinPopup.OnOffUpgrade");
        later.Do("click OffCoinUpgradePopup.OnBtnOk");
        // With 60 rubies the cap rises by 5000 to 25000 and the cost is 50, leaving 10; the
        // popup's payout grows to match the new cap.
        Assert.Equal(25000, (int)AppData.nMaxOffGoldCount);
        Assert.Equal(10, (int)AppData.nRuby);
        Assert.Equal(25000, OffCoinPopup.instance.nGetCoin);

        int coins = AppData.nCoin;
        later.Do("click OffCoinPopup.DoubleCoinPlayVideos");
        // The ad reward adds 50000, twice the 25000 payout shown in the popup.
        Assert.Equal(coins + 50000, (int)AppData.nCoin);
    }

    [Fact]
    public void S1_SaveAndLoad()
    {
        var first = new GameRun().Start();
        first.WaitFor("story");
        AppData.nCoin = 1234;
        AppData.bBGM = false;
        AppData.SetSkillState("FireBolt", 3);
        ItemStates.liInven.Add(new UserInventory.Inventory.InventoryCell { nIdx = 0, nID = 1, Upgrade = 2 });
        AppData.SendPost_LocalToLocal("hello", "9001+500/");
        AppData.GetPetInfo("FireDragonLv1Pet").nStep = 4;
        // Saving covers several stores: AppData.Save for the main values, then PostBox and PetDB
        // write their own binary and XML files; all of them run before quit.
        AppData.Save();
        GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
        GameObject.Find("PetDB").GetComponent<PetDB>().Save_XML();
        GameObject.Find("postbox").GetComponent<PostBox>().Save_XML();
        first.Do("quit");

        var later = new GameRun(first.DataDir).Start();
        later.WaitFor("story");
        // The later run loads the post box binary itself before the mail is checked.
        GameObject.Find("postbox").GetComponent<PostBox>().Load_Bin();
        Assert.Equal(1234, (int)AppData.nCoin);
        Assert.Equal(3, AppData.GetSkillState("FireBolt"));
        Assert.Contains(ItemStates.liInven, c => c.nID == 1 && c.Upgrade == 2);
        Assert.Contains(AppData.liPosts.Values, p => p.strBody == "hello" && p.present == "9001+500/");
        Assert.Equal(4, AppData.GetPetInfo("FireDragonLv1Pet").nStep);
        // The music setting read after the sound manager started still holds.
        Assert.Equal(0f, SoundManager.Instance.GetVolume("bgm_title_01"));
        // The XML copies hold the same pets and mail.
        AppData.GetPetInfo("FireDragonLv1Pet").nStep = 1;
        // Resetting the pet step and emptying the mail before Load_XML shows that both values come
        // back from the XML files and not from memory.
        AppData.liPosts.Clear();
        GameObject.Find("PetDB").GetComponent<PetDB>().Load_XML();
        GameObject.Find("postbox").GetComponent<PostBox>().Load_XML();
        Assert.Equal(4, AppData.GetPetInfo("FireDragonLv1Pet").nStep);
        Assert.Contains(AppData.liPosts.Values, p => p.strBody == "hello" && p.present == "9001+500/");
    }

    [Fact]
    public void F12_QuitInGameSaves()
    {
        var first = ToLobby();
        AppData.nCoin = 777;                           // earned since the last save
        first.Do("click RobySceneCtrl.OnBtnQuit");
        first.Do("wait 0.1");
        // Confirming the quit dialog is what triggers the save; GameRun.Lobby with the same
        // DataDir then reads the 777 back.
        first.Do("click MessagePopup.OnBtnOk");        // Application.Quit: the lobby saves on quit
        var later = GameRun.Lobby(first.DataDir);
        Assert.Equal(777, (int)AppData.nCoin);
    }

    [Fact]
    public void S4_HiddenAchievements()
    {
        var run = ToLobby();
        AppData.nRoon = 100;
        int points = AppData.nStatusPoint;
        // The value is set to 123 before the FireBolt purchase, and the assertions then expect
        // exactly one extra status point.
        run.Do("click HiddenStatus.AddValue skillloon_123 123");   // runes spent on earlier skills
        run.Do("click SkillButton.OnBtnBuyMe");                     // FireBolt, 10 runes
        run.Do("click SkillUnLockPopup.OnBtnBuy");
        Assert.Equal(1, AppData.GetSkillState("FireBolt"));
        Assert.Equal(points + 1, (int)AppData.nStatusPoint);
        // A cleared one counts once and its value no longer moves; one below its mark grants nothing.
        run.Do("click HiddenStatus.AddValue skillloon_123 50");
        run.Do("click HiddenStatus.AddValue kill_200 150");
        // Reflesh reports 0 here: skillloon_123 has already counted and kill_200 sits at 150,
        // below its mark of 200; skillloon_123 also stays at 123 despite the added 50.
        Assert.Equal("clicked HiddenStatus.Reflesh -> 0", run.Do("click HiddenStatus.Reflesh"));
        Assert.Equal(123f, HiddenStatus.Instance.GetValue("skillloon_123"));
    }

    [Fact]
    public void S5_Tables()
    {
        var csv = new CSVReader();
        // Load returns false when the resource is not there.
        Assert.False(csv.Load("Datas/missing"));
        Assert.True(csv.Load("Datas/sensitive"));     // one comma-separated line
        Assert.Equal(12, csv.ColCount);
        Assert.Equal("shit", csv.GetString(0, 1));
        Assert.Equal(0, csv.GetInt(0, 0));

        string dir = Directory.CreateTempSubdirectory().FullName;
        // The same single row is written in both the xlsx and the xls format and read back through
        // ExcelReader, so both formats are checked with one set of assertions.
        foreach (var (ext, wb) in new (string, IWorkbook)[] { ("xlsx", new XSSFWorkbook()), ("xls", new HSSFWorkbook()) })
        {
            // Only row 1 is created, so row 0 of the sheet stays empty and the reads below address
            // row 1.
            IRow row = wb.CreateSheet("Items").CreateRow(1);
            row.CreateCell(0).SetCellValue("Sword");
            row.CreateCell(1).SetCellValue(12.5);
            string path = Path.Combine(dir, "table." + ext);
            using (var fs = File.Create(path)) wb.Write(fs);
            var excel = new ExcelReader();
            excel.Load(path);
            Assert.Equal("Sword", excel.GetString("Items", 1, 0));
            // The numeric cell 12.5 reads as 12 through GetInt and as 12.5 through GetFloat.
            Assert.Equal(12, excel.GetInt("Items", 1, 1));
            Assert.Equal(12.5f, excel.GetFloat("Items", 1, 1));
        }

        var sheet = new GameObject("GoogleSheet").AddComponent<GoogleSheet>();
        int created = 0;
        sheet.After_create_data = () => created++;
        // The input imitates a Google Visualization query response: a JSON table inside a
        // setResponse call. Its first row is the Key/Kor/Eng header, and each later row maps a key
        // to its text in each language column.
        sheet.TranslationData("/*O_o*/\ngoogle.visualization.Query.setResponse({\"table\":{\"rows\":[" +
            "{\"c\":[{\"v\":\"Key\"},{\"v\":\"Kor\"},{\"v\":\"Eng\"}]},{\"c\":[{\"v\":\"hello\"},{\"v\":\"KO hello\"},{\"v\":\"Hello\"}]}]}});");
        Assert.Equal("Hello", sheet.GetText("hello", GoogleSheet.LanguageType_In_Sheet.Lang_Eng));
        Assert.Equal("KO hello", sheet.GetText("hello", GoogleSheet.LanguageType_In_Sheet.Lang_Kor));
        // A failed download still calls back and leaves no text.
        var empty = new GameObject("GoogleSheet2").AddComponent<GoogleSheet>();
        empty.After_create_data = () => created++;
        // An empty response stands for a failed download.
        empty.TranslationData("");
        Assert.Equal("", empty.GetText("hello", GoogleSheet.LanguageType_In_Sheet.Lang_Eng));
        // A count of 2 shows that both the parsed sheet and the empty one ran their
        // After_create_data callback.
        Assert.Equal(2, created);
    }
}
