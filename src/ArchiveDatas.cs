/*
 * Holds a static, in-code table of achievement rows and turns it into ArchiveData entries keyed by
 * ID. CreateLocalDB returns the raw rows as object arrays. LoadFromLocal parses each row into
 * reward product IDs with counts, a label, a link to the previous entry and a threshold-test
 * delegate, and stores the result in dicArchs. LoadFromLocal only fills dicArchs while it is
 * empty. Clear resets two AppData strings and empties dicArchiveParams, but it does not touch
 * dicArchs.
 */
using System.Collections.Generic;
using System;

public class ArchiveDatas
{
    /// <summary>
    /// Fifteen parameter name strings, kept in a fixed order.
    /// </summary>
    public static string[] strArchiveParams =
    {
        "bosskill",
        "stagefailed",
        "stageclear",
        "stage100clear",
        "deathfromgoldgoblin",
        "goldgoblinkill",
        "enterloon",
        "daydamage",
        "looncount",
        "coinfromlobby",

        "usingpetrstone",
        "viewadcount",
        "goldcheck",
        "costumecount",
        "petcount",
    };

    /// <summary>
    /// Integer values keyed by string; Clear empties this map together with the two stored AppData
    /// strings.
    /// </summary>
    public static Dictionary<string, int> dicArchiveParams = new Dictionary<string, int>();
    /// <summary>
    /// Signature of each entry's unlock test: it takes the current value and returns whether the
    /// threshold is met. LoadFromLocal builds one per row from the condition column.
    /// </summary>
    public delegate bool Archive_Check_Prop(int _value);
    /// <summary>
    /// One achievement entry, as parsed by LoadFromLocal.
    /// </summary>
    public class ArchiveData
    {
        public int nID;
        public int nCategori;

        /// <summary>
        /// ID of the entry before this one in its chain, or -1 for the first entry of a chain. It
        /// refers to the 1-based row IDs that LoadFromLocal assigns.
        /// </summary>
        public int nPrevID = -1;
        /// <summary>
        /// Set to 0 for every entry on load.
        /// </summary>
        public int nState;
        /// <summary>
        /// Parallel lists: liProductCounts[i] is the amount for liProductIDs[i]. Both are filled
        /// from the slash-separated columns.
        /// </summary>
        public List<int> liProductIDs = new List<int>();
        public List<int> liProductCounts = new List<int>();
        public string strArchiveLabel = "";
        /// <summary>
        /// Threshold test built from the condition column. It stays null when the operator is not
        /// one of =, &gt;, &lt;, &gt;=, &lt;=.
        /// </summary>
        public Archive_Check_Prop prop;
    }

    /// <summary>
    /// All entries keyed by nID, filled by LoadFromLocal.
    /// </summary>
    public static Dictionary<int, ArchiveData> dicArchs = new Dictionary<int, ArchiveData>();


    /// <summary>
    /// Returns a fresh list on each call. Row order matters, because LoadFromLocal derives each
    /// entry's ID from its row position.
    /// </summary>
    public static List<object[]> CreateLocalDB()
    {
        // Each row holds: [0] product IDs and [1] their counts, both '/'-separated and matched by
        // position; [2] label key; [3] condition as operator:threshold; [4] previous entry's ID,
        // or -1.
        List<object[]> retList = new List<object[]>();
        //ID Stage - END/CLEAR
        retList.Add(new object[] { "9001", "500", "disc_stage_boss_kill_10", ">=:10", -1 });
        // The last column points at the ID of the preceding row. This row is index 1 and gets ID
        // 2; its predecessor at index 0 gets ID 1. Inserting or removing a row shifts every later
        // ID and breaks these links.
        retList.Add(new object[] { "9001", "1050", "disc_stage_boss_kill_20", ">=:20", 1 });
        retList.Add(new object[] { "9001", "1600", "disc_stage_boss_kill_30", ">=:30", 2 });
        retList.Add(new object[] { "9001", "2150", "disc_stage_boss_kill_40", ">=:40", 3 });
        retList.Add(new object[] { "9001", "2700", "disc_stage_boss_kill_50", ">=:50", 4 });
        retList.Add(new object[] { "9001", "3250", "disc_stage_boss_kill_60", ">=:60", 5 });
        retList.Add(new object[] { "9001", "3800", "disc_stage_boss_kill_70", ">=:70", 6 });
        retList.Add(new object[] { "9001", "4350", "disc_stage_boss_kill_80", ">=:80", 7 });
        retList.Add(new object[] { "9001", "4900", "disc_stage_boss_kill_90", ">=:90", 8 });
        retList.Add(new object[] { "9001", "5450", "disc_stage_boss_kill_100", ">=:100", 9 });

        //ID stage - END/FAILED

        retList.Add(new object[] { "9001", "700", "disc_stage_failed_10", ">=:10", -1 });
        retList.Add(new object[] { "9001", "1470", "disc_stage_failed_20", ">=:20", 11 });
        retList.Add(new object[] { "9001", "2240", "disc_stage_failed_30", ">=:30", 12 });
        retList.Add(new object[] { "9001", "3010", "disc_stage_failed_40", ">=:40", 13 });
        retList.Add(new object[] { "9001", "3780", "disc_stage_failed_50", ">=:50", 14 });
        retList.Add(new object[] { "9001", "4550", "disc_stage_failed_60", ">=:60", 15 });
        retList.Add(new object[] { "9001", "5320", "disc_stage_failed_70", ">=:70", 16 });
        retList.Add(new object[] { "9001", "6090", "disc_stage_failed_80", ">=:80", 17 });
        retList.Add(new object[] { "9001", "6860", "disc_stage_failed_90", ">=:90", 18 });
        retList.Add(new object[] { "9001", "7630", "disc_stage_failed_100", ">=:100", 19 });

        //ID stage - Clear
        retList.Add(new object[] { "9001", "500", "disc_stage_clear_1", ">=:1", -1 });
        retList.Add(new object[] { "9001", "1667", "disc_stage_clear_10", ">=:10", 21 });
        retList.Add(new object[] { "9001", "5000", "disc_stage_clear_30", ">=:30", 22 });
        retList.Add(new object[] { "9001", "8333", "disc_stage_clear_50", ">=:50", 23 });
        retList.Add(new object[] { "9001", "11290", "disc_stage_clear_70", ">=:70", 24 });
        retList.Add(new object[] { "9001", "15625", "disc_stage_clear_100", ">=:100", 25 });
        retList.Add(new object[] { "9001", "22727", "disc_stage_clear_150", ">=:150", 26 });
        retList.Add(new object[] { "9001", "29412", "disc_stage_clear_200", ">=:200", 27 });
        retList.Add(new object[] { "9001", "42857", "disc_stage_clear_300", ">=:300", 28 });
        retList.Add(new object[] { "9001", "69444", "disc_stage_clear_500", ">=:500", 29 });

        // A single-row chain; it receives ID 31.
        retList.Add(new object[] { "9002", "10", "disc_stage10-10_clear", ">=:1", -1 });


        retList.Add(new object[] { "9001", "700", "disc_goldgbl_death_5", ">=:5", -1 });
        retList.Add(new object[] { "9001", "1470", "disc_goldgbl_death_10", ">=:10", 32 });
        retList.Add(new object[] { "9001", "2240", "disc_goldgbl_death_20", ">=:20", 33 });
        retList.Add(new object[] { "9001", "3010", "disc_goldgbl_death_30", ">=:30", 34 });
        retList.Add(new object[] { "9001", "3780", "disc_goldgbl_death_40", ">=:40", 35 });
        retList.Add(new object[] { "9001", "4550", "disc_goldgbl_death_50", ">=:50", 36 });
        retList.Add(new object[] { "9001", "5320", "disc_goldgbl_death_60", ">=:60", 37 });
        retList.Add(new object[] { "9001", "6090", "disc_goldgbl_death_70", ">=:70", 38 });
        retList.Add(new object[] { "9001", "6860", "disc_goldgbl_death_80", ">=:80", 39 });
        retList.Add(new object[] { "9001", "7630", "disc_goldgbl_death_100", ">=:100", 40 });


        retList.Add(new object[] { "9001", "500", "disc_goldgbl_kill_10", ">=:10", -1 });
        retList.Add(new object[] { "9001", "1500", "disc_goldgbl_kill_30", ">=:30", 42 });
        // Two rewards: 3000 of product 9001 and 1 of product 9002. Both columns must split into
        // the same number of parts.
        retList.Add(new object[] { "9001/9002", "3000/1", "disc_goldgbl_kill_60", ">=:60", 43 });
        retList.Add(new object[] { "9001/9002", "5000/1", "disc_goldgbl_kill_100", ">=:100", 44});
        retList.Add(new object[] { "9001/9002", "7500/2", "disc_goldgbl_kill_150", ">=:150", 45 });
        retList.Add(new object[] { "9001/9002", "10000/2", "disc_goldgbl_kill_200", ">=:200", 46 });
        retList.Add(new object[] { "9001/9002", "15000/2", "disc_goldgbl_kill_300", ">=:300", 47 });
        retList.Add(new object[] { "9001/9002", "25000/3", "disc_goldgbl_kill_500", ">=:500", 48 });
        retList.Add(new object[] { "9001/9002", "35000/3", "disc_goldgbl_kill_700", ">=:700", 49 });
        retList.Add(new object[] { "9001/9002", "50000/3", "disc_goldgbl_kill_1000", ">=:1000", 50 });

        
        retList.Add(new object[] { "9001", "100", "disc_loongolem_enter_1", ">=:1", -1 });
        retList.Add(new object[] { "9001", "500", "disc_loongolem_enter_5", ">=:5", 52 });
        retList.Add(new object[] { "9001", "1000", "disc_loongolem_enter_10", ">=:10", 53});
        retList.Add(new object[] { "9001", "1500", "disc_loongolem_enter_20", ">=:20", 54 });
        retList.Add(new object[] { "9001", "2000", "disc_loongolem_enter_40", ">=:40", 55 });
        retList.Add(new object[] { "9001", "3000", "disc_loongolem_enter_70", ">=:70", 56 });
        retList.Add(new object[] { "9001", "4000", "disc_loongolem_enter_100", ">=:100", 57 });
        retList.Add(new object[] { "9001", "5000", "disc_loongolem_enter_150", ">=:150", 58 });
        retList.Add(new object[] { "9001", "6000", "disc_loongolem_enter_200", ">=:200", 59});

        
        // Strict greater-than: a value of exactly 200 does not pass this test, but 201 does.
        retList.Add(new object[] { "9001", "300", "disc_loongolem_damage_200", ">:200", -1 });
        retList.Add(new object[] { "9001/9002", "1000/1", "disc_loongolem_damage_400", ">:400", 61 });
        retList.Add(new object[] { "9001/9002", "2000/2", "disc_loongolem_damage_600", ">:600", 62 });
        retList.Add(new object[] { "9001/9002", "3500/2", "disc_loongolem_damage_800", ">:800", 63 });
        retList.Add(new object[] { "9001/9002", "5000/3", "disc_loongolem_damage_1000", ">:1000", 64 });
        retList.Add(new object[] { "9001/9002", "8000/3", "disc_loongolem_damage_1200", ">:1200", 65 });
        retList.Add(new object[] { "9001/9002", "11000/3", "disc_loongolem_damage_1400", ">:1400", 66 });
        retList.Add(new object[] { "9001/9002", "14000/4", "disc_loongolem_damage_1600", ">:1600", 67 });
        retList.Add(new object[] { "9001/9002", "17000/4", "disc_loongolem_damage_1800", ">:1800", 68 });
        retList.Add(new object[] { "9001/9002", "20000/5", "disc_loongolem_damage_2000", ">:2000", 69 });
        
        retList.Add(new object[] { "9002", "2", "disc_loongolem_collectloon_10", ">=:10", -1 });
        retList.Add(new object[] { "9002", "2", "disc_loongolem_collectloon_30", ">=:30", 71 });
        retList.Add(new object[] { "9002", "3", "disc_loongolem_collectloon_50", ">=:50", 72 });
        retList.Add(new object[] { "9002", "3", "disc_loongolem_collectloon_100", ">=:100", 73 });
        retList.Add(new object[] { "9002", "4", "disc_loongolem_collectloon_150", ">=:150", 74 });
        retList.Add(new object[] { "9002", "4", "disc_loongolem_collectloon_200", ">=:200", 75 });
        retList.Add(new object[] { "9002", "4", "disc_loongolem_collectloon_300", ">=:300", 76 });
        retList.Add(new object[] { "9002", "5", "disc_loongolem_collectloon_400", ">=:400", 77 });
        retList.Add(new object[] { "9002", "5", "disc_loongolem_collectloon_500", ">=:500", 78 });
        retList.Add(new object[] { "9002", "5", "disc_loongolem_collectloon_600", ">=:600", 79 });

        retList.Add(new object[] { "9004", "1", "disc_coin_collect_5000", ">=:5000", -1 });
        retList.Add(new object[] { "9004", "1", "disc_coin_collect_10000", ">=:10000", 81 });
        retList.Add(new object[] { "9004", "1", "disc_coin_collect_30000", ">=:30000", 82 });
        retList.Add(new object[] { "9005", "1", "disc_coin_collect_50000", ">=:50000", 83 });
        retList.Add(new object[] { "9005", "1", "disc_coin_collect_100000", ">=:100000", 84 });
        retList.Add(new object[] { "9005", "1", "disc_coin_collect_300000", ">=:300000", 85 });


        retList.Add(new object[] { "9003", "5", "disc_petstone_using_100", ">=:100", -1 });
        retList.Add(new object[] { "9003", "10", "disc_petstone_using_200", ">=:200", 87 });
        retList.Add(new object[] { "9003", "15", "disc_petstone_using_300", ">=:300", 88 });
        retList.Add(new object[] { "9003", "20", "disc_petstone_using_500", ">=:500", 89 });
        retList.Add(new object[] { "9003", "25", "disc_petstone_using_700", ">=:700", 90 });
        retList.Add(new object[] { "9003", "30", "disc_petstone_using_1000", ">=:1000", 91 });


        retList.Add(new object[] { "9001", "300", "disc_ad_views_5", ">=:5", -1 });
        retList.Add(new object[] { "9001", "600", "disc_ad_views_10", ">=:10", 93 });
        retList.Add(new object[] { "9001", "1000", "disc_ad_views_30", ">=:30", 94 });
        retList.Add(new object[] { "9001", "1500", "disc_ad_views_50", ">=:50", 95 });
        retList.Add(new object[] { "9001", "2000", "disc_ad_views_75", ">=:75", 96 });
        retList.Add(new object[] { "9001", "3000", "disc_ad_views_100", ">=:100", 97 });
        retList.Add(new object[] { "9001", "5000", "disc_ad_views_200", ">=:200", 98 });

        // Equality tests: only a value of exactly 77 passes here, so 76 and 78 both fail.
        retList.Add(new object[] { "9003", "5", "disc_coin_lucky_77", "=:77", -1 });
        retList.Add(new object[] { "9002", "3", "disc_coin_lucky_7777", "=:7777", 100 });
        retList.Add(new object[] { "9001", "77777", "disc_coin_lucky_77777", "=:77777", 101 });


        retList.Add(new object[] { "9004", "1", "disc_costume_collect_5", ">=:5", -1 });
        retList.Add(new object[] { "9005", "1", "disc_costume_collect_10", ">=:10", 103 });
        retList.Add(new object[] { "9006", "1", "disc_costume_collect_20", ">=:20", 104 });

        retList.Add(new object[] { "9003", "10", "disc_pet_collect_1", ">=:1", -1 });
        retList.Add(new object[] { "9003", "20", "disc_pet_collect_2", ">=:2", 106 });
        retList.Add(new object[] { "9003", "30", "disc_pet_collect_3", ">=:3", 107 });






        // The list has 108 rows in total, so LoadFromLocal assigns IDs 1 through 108.
        return retList;
    }
    /// <summary>
    /// int.Parse throws FormatException if any product ID, count or threshold is not an integer,
    /// which leaves dicArchs partly filled.
    /// </summary>
    public static void LoadFromLocal()
    {
        List<object[]> listArchive = CreateLocalDB();
        // The list is built before this check, so a repeat call still builds it but adds nothing
        // while dicArchs has entries.
        if (dicArchs.Count > 0)
            return;
        for (int iIdx = 0; iIdx < listArchive.Count; ++iIdx)
        {
            object[] archDatas = listArchive[iIdx];

            ArchiveData temp_archdata = new ArchiveData();
            string strProducts = Convert.ToString(archDatas[0]);
            string strProductCnt = Convert.ToString(archDatas[1]);
            string strCond = Convert.ToString(archDatas[3]);
            List<string> liProdut = new List<string>(strProducts.Split('/'));
            List<string> liProductsCnt = new List<string>(strProductCnt.Split('/'));
            // A condition such as ">=:10" splits into [">=", "10"]. A condition without ':' leaves
            // only one part, and the next line then throws.
            List<string> liCheck = new List<string>(strCond.Split(':'));
            // Declared inside the loop, so each lambda below captures its own threshold rather
            // than the last row's.
            int nCheck_value = int.Parse(liCheck[1]);
            int nPrevID = Convert.ToInt32(archDatas[4]);

            // IDs are 1-based row positions, which match the previous-ID values written in
            // CreateLocalDB.
            temp_archdata.nID = (iIdx + 1);
            temp_archdata.nPrevID = nPrevID;
            temp_archdata.nState = 0;

            // Iterates over the ID list. A count list with fewer parts throws
            // ArgumentOutOfRangeException, and extra counts are ignored. Example: "9001/9002" with
            // "5000/1" gives IDs [9001, 9002] and counts [5000, 1].
            for (int iChkBx = 0; iChkBx < liProdut.Count; ++iChkBx)
            {
                temp_archdata.liProductIDs.Add(int.Parse(liProdut[iChkBx]));
                temp_archdata.liProductCounts.Add(int.Parse(liProductsCnt[iChkBx]));
            }
           
            temp_archdata.strArchiveLabel = Convert.ToString(archDatas[2]);
            // Exact string matches pick the comparison; an unrecognised operator leaves prop null.
            if (liCheck[0].Equals("="))
            {
                temp_archdata.prop = new Archive_Check_Prop(((int value) => { return value == nCheck_value; }));
            }
            else if (liCheck[0].Equals(">"))
            {
                temp_archdata.prop = new Archive_Check_Prop(((int value) => { return value > nCheck_value; }));
            }
            else if (liCheck[0].Equals("<"))
            {
                temp_archdata.prop = new Archive_Check_Prop(((int value) => { return value < nCheck_value; }));
            }
            else if (liCheck[0].Equals(">="))
            {
                temp_archdata.prop = new Archive_Check_Prop(((int value) => { return value >= nCheck_value; }));
            }
            else if (liCheck[0].Equals("<="))
            {
                temp_archdata.prop = new Archive_Check_Prop(((int value) => { return value <= nCheck_value; }));
            }

            // On a duplicate ID, the entry already stored is kept and the new one is dropped.
            if (dicArchs.ContainsKey(temp_archdata.nID))
                continue;
            dicArchs.Add(temp_archdata.nID, temp_archdata);
        }
    }


    /// <summary>
    /// Resets the stored state strings and the parameter map. dicArchs keeps its loaded entries, so
    /// a later LoadFromLocal call will not reload them.
    /// </summary>
    public static void Clear()
    {
        AppData.ReSetString("ArchiveState_Local");
        AppData.ReSetString("ArchiveParams_Local");
        dicArchiveParams.Clear();
    }

}
