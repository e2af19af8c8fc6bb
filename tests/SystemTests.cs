// The title's save check (F2), the save model (S1), hidden achievements (S4), check-ins (L15), offline gold (L16)
// and the table readers (S5).
using System.Collections.Generic;
using System.IO;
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
        var first = new GameRun().Start();
        first.WaitFor("story");
        Assert.Equal("story", AppData.strNextScene);
        // The story ends (guest) and the lobby saves on entry.
        first.Do("click StorySceneCtrl.NextScene");
        first.WaitFor("roby");
        first.Do("quit");

        var later = new GameRun(first.DataDir).Start();
        later.WaitFor("roby");
        Assert.Equal("roby", AppData.strNextScene);
        Assert.False(AppData.bTutorial);
    }

    [Fact]
    public void S1_SaveAndLoad()
    {
        var first = new GameRun().Start();
        first.WaitFor("story");
        AppData.nCoin = 1234;
        AppData.SetSkillState("FireBolt", 3);
        ItemStates.liInven.Add(new UserInventory.Inventory.InventoryCell { nIdx = 0, nID = 1, Upgrade = 2 });
        AppData.SendPost_LocalToLocal("hello", "9001+500/");
        new PetDB().Init();
        AppData.GetPetInfo("FireDragonLv1Pet").nStep = 4;
        AppData.Save();
        GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
        first.Do("quit");
        AppData.nCoin = 0;
        AppData.liPosts.Clear();
        AppData.liPets.Clear();

        var later = new GameRun(first.DataDir).Start();
        later.WaitFor("story");
        GameObject.Find("postbox").GetComponent<PostBox>().Load_Bin();
        Assert.Equal(1234, (int)AppData.nCoin);
        Assert.Equal(3, AppData.GetSkillState("FireBolt"));
        Assert.Contains(ItemStates.liInven, c => c.nID == 1 && c.Upgrade == 2);
        Assert.Contains(AppData.liPosts.Values, p => p.strBody == "hello" && p.present == "9001+500/");
        Assert.Equal(4, AppData.GetPetInfo("FireDragonLv1Pet").nStep);
    }

    [Fact]
    public void S4_HiddenAchievements()
    {
        var run = new GameRun().Start();
        run.WaitFor("title");
        run.Do("click HiddenStatus.AddValue kill_200 150");
        Assert.Equal("clicked HiddenStatus.Reflesh -> 0", run.Do("click HiddenStatus.Reflesh"));
        run.Do("click HiddenStatus.AddValue kill_200 50");
        Assert.Equal("clicked HiddenStatus.Reflesh -> 1", run.Do("click HiddenStatus.Reflesh"));
        // A cleared one counts once and its value no longer moves.
        run.Do("click HiddenStatus.AddValue kill_200 50");
        Assert.Equal("clicked HiddenStatus.Reflesh -> 0", run.Do("click HiddenStatus.Reflesh"));
        Assert.Equal(200f, HiddenStatus.Instance.GetValue("kill_200"));
    }

    [Fact]
    public void S5_Tables()
    {
        var csv = new CSVReader();
        Assert.False(csv.Load("Datas/missing"));
        Assert.True(csv.Load("Datas/BELNEZA_LittleMage_Language - LanguageSheet"));
        Assert.Equal(4, csv.ColCount);
        Assert.Equal("Eng", csv.GetString(0, 2));
        Assert.Equal(0, csv.GetInt(1, 1));

        string dir = Directory.CreateTempSubdirectory().FullName;
        foreach (var (ext, wb) in new (string, IWorkbook)[] { ("xlsx", new XSSFWorkbook()), ("xls", new HSSFWorkbook()) })
        {
            IRow row = wb.CreateSheet("Items").CreateRow(1);
            row.CreateCell(0).SetCellValue("Sword");
            row.CreateCell(1).SetCellValue(12.5);
            string path = Path.Combine(dir, "table." + ext);
            using (var fs = File.Create(path)) wb.Write(fs);
            var excel = new ExcelReader();
            excel.Load(path);
            Assert.Equal("Sword", excel.GetString("Items", 1, 0));
            Assert.Equal(12, excel.GetInt("Items", 1, 1));
            Assert.Equal(12.5f, excel.GetFloat("Items", 1, 1));
        }

        var sheet = new GameObject("GoogleSheet").AddComponent<GoogleSheet>();
        int created = 0;
        sheet.After_create_data = () => created++;
        sheet.TranslationData("/*O_o*/\ngoogle.visualization.Query.setResponse({\"table\":{\"rows\":[" +
            "{\"c\":[{\"v\":\"Key\"},{\"v\":\"Kor\"},{\"v\":\"Eng\"}]},{\"c\":[{\"v\":\"hello\"},{\"v\":\"KO hello\"},{\"v\":\"Hello\"}]}]}});");
        Assert.Equal("Hello", sheet.GetText("hello", GoogleSheet.LanguageType_In_Sheet.Lang_Eng));
        Assert.Equal("KO hello", sheet.GetText("hello", GoogleSheet.LanguageType_In_Sheet.Lang_Kor));
        // A failed download still calls back and leaves no text.
        var empty = new GameObject("GoogleSheet2").AddComponent<GoogleSheet>();
        empty.After_create_data = () => created++;
        empty.TranslationData("");
        Assert.Equal("", empty.GetText("hello", GoogleSheet.LanguageType_In_Sheet.Lang_Eng));
        Assert.Equal(2, created);
    }
}
