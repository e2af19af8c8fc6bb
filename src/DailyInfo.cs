using System.Collections.Generic;

/// <summary>
/// 출석 보상표 : 하루에 { 아이템 id, 개수 } 하나 (DateCheckPopup 의 칸 순서).
/// 서버 표(TitleSceneCtrl.FromServer)는 받지 않으므로 로컬 표로 채운다.
/// </summary>
public class DailyInfo
{
    public static List<string[]> liDailyIDCount = new List<string[]>();

    // 한 주 (7일) 보상, 4주 = 28칸
    static readonly string[][] strWeek =
    {
        new string[] { "9001", "1000" },
        new string[] { "9002", "1" },
        new string[] { "9001", "1500" },
        new string[] { "9003", "5" },
        new string[] { "9001", "2000" },
        new string[] { "9002", "2" },
        new string[] { "9019", "30" },
    };

    public static void SetLocal()
    {
        liDailyIDCount = new List<string[]>();
        for (int i = 0; i < AppData.liDayChecks.Count; i++)
            liDailyIDCount.Add(strWeek[i % strWeek.Length]);
    }
}
