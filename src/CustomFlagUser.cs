/*
 * Counts named analytics events and saves them: each Add raises a count in dicFlags and writes the
 * whole dictionary back to "custom_flags", and Load reads it back. Retention counts need an
 * Init_Retention_* call first, or their day number counts from DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 분석용 이벤트 횟수. 이름별 횟수를 prefs "custom_flags" 에 "이름:횟수,..." 로 둔다.
/// 리텐션은 첫 실행일부터 지난 날 수를 붙여 센다 ("d3_play_stage1").
/// </summary>
public class CustomFlagUser
{
    public static CustomFlagUser Instance = new CustomFlagUser();

    public Dictionary<string, int> dicFlags = new Dictionary<string, int>();
    private DateTime dtFirst = DateTime.MinValue;

    public void Init_Common()
    {
        dicFlags.Clear();
    }

    public void Init_Retention_Common()
    {
        // 첫 실행일은 한 번만 적는다
        if (string.IsNullOrEmpty(ObscuredPrefs.GetString("custom_flag_first", "")))
            ObscuredPrefs.SetString("custom_flag_first", GameTime.Now.ToString("yyyy-MM-dd"));
        dtFirst = DateTime.Parse(ObscuredPrefs.GetString("custom_flag_first", ""));
    }

    public void Init_Retention_Stage() { Init_Retention_Common(); }
    public void Init_Retention_Buy() { Init_Retention_Common(); }
    public void Init_Retention_AD() { Init_Retention_Common(); }

    public void Load()
    {
        dicFlags.Clear();
        foreach (KeyValuePair<string, int> pair in AppData.ParamsToPairs(ObscuredPrefs.GetString("custom_flags", "")))
            dicFlags[pair.Key] = pair.Value;
    }

    public void Counting(string _name)
    {
        Add(_name);
    }

    public void Counting_Buy(string _name)
    {
        Add("buy_" + _name);
    }

    public void Counting_Retention(string _name)
    {
        // Whole days between the two dates, e.g. first run on the 1st and now the 4th gives
        // "d3_play_stage1".
        Add(string.Format("d{0}_{1}", (int)(GameTime.Now.Date - dtFirst.Date).TotalDays, _name));
    }

    // 처음 한 번만
    public void Counting_FirstExp(string _name)
    {
        // Checks only the counts in memory, so before Load a stored first_ key is not seen and
        // gets counted again.
        if (!dicFlags.ContainsKey("first_" + _name))
            Add("first_" + _name);
    }

    private void Add(string _key)
    {
        int count;
        // A missing key leaves count at 0, so the first Add stores 1.
        dicFlags.TryGetValue(_key, out count);
        dicFlags[_key] = count + 1;
        ObscuredPrefs.SetString("custom_flags", AppData.PairsToParams(dicFlags));
    }
}
