/*
 * Tracks a fixed set of hidden achievements, each keyed by a name and holding a progress value, a
 * cleared flag and a threshold test. Init fills the table. Load overwrites each entry's value and
 * flag from ObscuredPrefs. Gameplay code raises progress through AddValue or SetValue while the
 * flag is still 0. Reflesh then marks every entry whose test now passes as cleared and returns how
 * many changed, after which further progress on that entry is ignored. Save writes the table back
 * under per-key preference names, and nothing is persisted until it is called.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

//숨겨진 업적
public class HiddenStatus : MonoBehaviour
{
    /// <summary>
    /// One achievement's entry; it is a class, so edits made through a local variable change the
    /// entry stored in the dictionary.
    /// </summary>
    public class StatusData
    {
        public ObscuredString  strStatusName = "";
        /// <summary>
        /// 0 while open and 1 once Reflesh has cleared it; AddValue and SetValue only act while it
        /// is 0.
        /// </summary>
        public ObscuredInt     nState = 0;
        /// <summary>
        /// Accumulated progress that prop compares against the entry's threshold.
        /// </summary>
        public ObscuredFloat   fValue = 0;
        /// <summary>
        /// Completion test taking the current value; it is neither saved nor loaded, so it exists
        /// only after Init builds the entry.
        /// </summary>
        public Func<float, bool> prop;
    }

    /// <summary>
    /// Keyed by the achievement name; string arguments to the public methods are converted to
    /// ObscuredString for the lookup.
    /// </summary>
    public Dictionary<ObscuredString, StatusData> dicStatus = new Dictionary<ObscuredString, StatusData>();
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened component.
    /// </summary>
    public static HiddenStatus Instance;

    void Awake()
    {
        Instance = this;
    }
	// Use this for initialization
	void Start ()
    {
        // Keeps this object, and the table it holds, across scene loads.
        DontDestroyOnLoad(this.gameObject);
	}

    /// <summary>
    /// Builds the table only when it is empty, so repeated calls without _reset keep current
    /// progress and never hit Add's duplicate-key exception. With _reset true, every entry returns
    /// to value 0 and state 0 in memory, while stored prefs stay unchanged until Save.
    /// </summary>
    public void Init(bool _reset = false)
    {
        if (_reset)
            dicStatus.Clear();

        if (dicStatus.Count == 0)
        {
            // Every entry starts at value 0 and state 0, and its test is value >= threshold; for
            // example, stage1-10 clears once its value reaches 10.
            dicStatus.Add("stage1-10", new StatusData { strStatusName = "stage1-10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //stage2-10
            dicStatus.Add("stage2-10", new StatusData { strStatusName = "stage2-10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //stage3-10
            dicStatus.Add("stage3-10", new StatusData { strStatusName = "stage3-10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //stage4-10
            dicStatus.Add("stage4-10", new StatusData { strStatusName = "stage4-10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //stage5-10
            dicStatus.Add("stage5-10", new StatusData { strStatusName = "stage5-10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //stage6-10
            dicStatus.Add("stage6-10", new StatusData { strStatusName = "stage6-10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //stage7-10
            dicStatus.Add("stage7-10", new StatusData { strStatusName = "stage7-10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //stage8-10
            dicStatus.Add("stage8-10", new StatusData { strStatusName = "stage8-10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //stage9-10
            dicStatus.Add("stage9-10", new StatusData { strStatusName = "stage9-10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //stage10-10
            dicStatus.Add("stage10-10", new StatusData { strStatusName = "stage10-10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //hp100clear_1
            dicStatus.Add("hp100clear_1", new StatusData { strStatusName = "hp100clear_1", nState = 0, fValue = 0, prop = (value) => { return value >= 1.0f; } });
            //hp100clear_5
            dicStatus.Add("hp100clear_5", new StatusData { strStatusName = "hp100clear_5", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            //hp100clear_10
            dicStatus.Add("hp100clear_10", new StatusData { strStatusName = "hp100clear_10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //boss5kill_1
            dicStatus.Add("boss5kill_1", new StatusData { strStatusName = "boss5kill_1", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            // All ten boss5kill entries share the threshold 5.
            dicStatus.Add("boss5kill_2", new StatusData { strStatusName = "boss5kill_2", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            dicStatus.Add("boss5kill_3", new StatusData { strStatusName = "boss5kill_3", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            dicStatus.Add("boss5kill_4", new StatusData { strStatusName = "boss5kill_4", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            dicStatus.Add("boss5kill_5", new StatusData { strStatusName = "boss5kill_5", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            dicStatus.Add("boss5kill_6", new StatusData { strStatusName = "boss5kill_6", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            dicStatus.Add("boss5kill_7", new StatusData { strStatusName = "boss5kill_7", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            dicStatus.Add("boss5kill_8", new StatusData { strStatusName = "boss5kill_8", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            dicStatus.Add("boss5kill_9", new StatusData { strStatusName = "boss5kill_9", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            dicStatus.Add("boss5kill_10", new StatusData { strStatusName = "boss5kill_10", nState = 0, fValue = 0, prop = (value) => { return value >= 5.0f; } });
            //hp1clear
            dicStatus.Add("hp1clear", new StatusData { strStatusName = "hp1clear", nState = 0, fValue = 0, prop = (value) => { return value >= 1.0f; } });
            //stagein100sec
            dicStatus.Add("stagein100sec", new StatusData { strStatusName = "stagein100sec", nState = 0, fValue = 0, prop = (value) => { return value >= 100.0f; } });
            //noskill5-7clear
            dicStatus.Add("noskill5-7clear", new StatusData { strStatusName = "noskill5-7clear", nState = 0, fValue = 0, prop = (value) => { return value >= 1.0f; } });
            //nocloth9-1clear
            dicStatus.Add("nocloth9-1clear", new StatusData { strStatusName = "nocloth9-1clear", nState = 0, fValue = 0, prop = (value) => { return value >= 1.0f; } });
            //kill_200
            dicStatus.Add("kill_200", new StatusData { strStatusName = "kill_200", nState = 0, fValue = 0, prop = (value) => { return value >= 200.0f; } });
            //kill_700
            dicStatus.Add("kill_700", new StatusData { strStatusName = "kill_700", nState = 0, fValue = 0, prop = (value) => { return value >= 700.0f; } });
            //kill_1500
            dicStatus.Add("kill_1500", new StatusData { strStatusName = "kill_1500", nState = 0, fValue = 0, prop = (value) => { return value >= 1500.0f; } });
            //goldgblkill_10
            dicStatus.Add("goldgblkill_10", new StatusData { strStatusName = "goldgblkill_10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //goldgblkill_20
            dicStatus.Add("goldgblkill_20", new StatusData { strStatusName = "goldgblkill_20", nState = 0, fValue = 0, prop = (value) => { return value >= 20.0f; } });
            //noskill_goldgbl_30
            dicStatus.Add("noskill_goldgbl_30", new StatusData { strStatusName = "noskill_goldgbl_30", nState = 0, fValue = 0, prop = (value) => { return value >= 30.0f; } });
            //loongolem_damage_10000
            dicStatus.Add("loongolem_damage_10000", new StatusData { strStatusName = "loongolem_damage_10000", nState = 0, fValue = 0, prop = (value) => { return value >= 10000.0f; } });
            //wb_enter21
            dicStatus.Add("wb_enter21", new StatusData { strStatusName = "wb_enter21", nState = 0, fValue = 0, prop = (value) => { return value >= 21.0f; } });
            //winfromupper
            dicStatus.Add("winfromupper", new StatusData { strStatusName = "winfromupper", nState = 0, fValue = 0, prop = (value) => { return value >= 1.0f; } });
            //skillloon_123
            dicStatus.Add("skillloon_123", new StatusData { strStatusName = "skillloon_123", nState = 0, fValue = 0, prop = (value) => { return value >= 123.0f; } });
            //upgrade10
            dicStatus.Add("upgrade10", new StatusData { strStatusName = "upgrade10", nState = 0, fValue = 0, prop = (value) => { return value >= 10.0f; } });
            //playtime_3hour
            dicStatus.Add("playtime_3hour", new StatusData { strStatusName = "playtime_3hour", nState = 0, fValue = 0, prop = (value) => { return value >= 10800.0f; } });
            //playtime_7hour
            dicStatus.Add("playtime_7hour", new StatusData { strStatusName = "playtime_7hour", nState = 0, fValue = 0, prop = (value) => { return value >= 25200.0f; } });
        }
    }
    /// <summary>
    /// Writes two prefs per entry, hidden_&lt;name&gt; for the value and hidden_&lt;name&gt;_state
    /// for the flag, using the decrypted key as the name.
    /// </summary>
    public void Save()
    {
        foreach (var data in dicStatus)
        {
            ObscuredPrefs.SetFloat(string.Format("hidden_{0}", data.Key.GetDecrypted()), data.Value.fValue);
            ObscuredPrefs.SetInt(string.Format("hidden_{0}_state", data.Key.GetDecrypted()), data.Value.nState);
        }
    }
    /// <summary>
    /// Calls Init first when the table is empty, so Load can be the first call; entries absent from
    /// prefs read as value 0 and state 0.
    /// </summary>
    public void Load()
    {
        if (dicStatus.Count == 0)
            Init();

        // Iterates over a snapshot of the keys; only the fields of each shared entry object are
        // replaced.
        List<ObscuredString> keys = new List<ObscuredString>(dicStatus.Keys);
        for(int i = 0; i < keys.Count; ++i)
        {
            dicStatus[keys[i]].fValue = ObscuredPrefs.GetFloat(string.Format("hidden_{0}", keys[i].GetDecrypted()),0);
            dicStatus[keys[i]].nState = ObscuredPrefs.GetInt(string.Format("hidden_{0}_state", keys[i].GetDecrypted()), 0);
        }
    }
    /// <summary>
    /// Adds to progress only for known, uncleared keys, and unknown keys and cleared entries are
    /// ignored without error. For example, kill_200 at 150 plus 60 becomes 210.
    /// </summary>
    public void AddValue(string _key, float _add)
    {
        if (dicStatus.ContainsKey(_key) && dicStatus[_key].nState == 0)
        {
            StatusData data = dicStatus[_key];
            data.fValue = data.fValue + _add;
        }
    }
    /// <summary>
    /// Uses the same guards as AddValue but replaces the value instead of adding to it.
    /// </summary>
    public void SetValue(string _key, float _value)
    {
        if (dicStatus.ContainsKey(_key) && dicStatus[_key].nState == 0)
            dicStatus[_key].fValue = _value;
    }
    /// <summary>
    /// Returns 0 for unknown keys, which looks the same as a known key with no progress.
    /// </summary>
    public float GetValue(string _key)
    {
        if (dicStatus.ContainsKey(_key))
            return dicStatus[_key].fValue;

        return 0;
    }
    /// <summary>
    /// Runs the entry's test on its current value regardless of nState, so a cleared entry still
    /// reports true; unknown keys report false.
    /// </summary>
    public bool IsClear(string _key)
    {
        if (dicStatus.ContainsKey(_key))
        {
            StatusData data = dicStatus[_key];
            float val = data.fValue;
            return data.prop(val);
        }
        return false;
    }

    /// <summary>
    /// Marks each uncleared entry whose test passes as cleared and returns how many changed on this
    /// call. Continuing the example, kill_200 at 210 passes 210 &gt;= 200, becomes state 1 and
    /// counts 1; the next call skips it and counts 0.
    /// </summary>
    public int Reflesh()
    {
        //값 검사해서 조건 맞는 모든 조건 체크해서 clear표시(nstae를 1로)하고 숫자를 리턴
        List<ObscuredString> keys = new List<ObscuredString>(dicStatus.Keys);
        int nCount = 0;
       
        for (int i = 0;i < keys.Count;++i)
        {
            ObscuredString key = keys[i];
            StatusData val = dicStatus[key];

            // Checking nState first keeps an already cleared entry from being counted again.
            if (val.nState == 0 && IsClear(key.GetDecrypted()))
            {
                val.nState = 1;
                ++nCount;
            }
        }

        return nCount;
    }
}
