/*
 * Tracks, per ad name, the time that ad was last viewed, and keeps these times in ObscuredPrefs as
 * "date_<name>" strings in "yyyy-MM-dd HH:mm:ss" form. Awake publishes the component through the
 * static Instance, and Start keeps it alive across scene loads. Init seeds every name in
 * strADDateName with DateTime.MinValue, which means "never viewed". Load refreshes only keys
 * already in the dictionary, so Init must run before it. View, Set and the daily reset change
 * memory only, and Save writes the stored strings back.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomADDateUser : MonoBehaviour
{
    /// <summary>
    /// These are the keys that Init seeds and that ReSet wipes in storage.
    /// </summary>
    public static string[] strADDateName = { "inter_banner", "reward_stage_die", "reward_daydg", "reward_normal_gacha_weapon", "reward_normal_gacha_cloth", "reward_coin", "reward_ruby", "free_weapon", "free_cloth", "ruby_daygoblin", "ruby_daygolem", "reward_openskillslot", "reward_petstone", "reward_skill_lun" };

    public static CustomADDateUser Instance;

    private Dictionary<string, DateTime> dicDate = new Dictionary<string, DateTime>();

    public const int UPDATE_WAIT_MINUTE = 5;
    public const int EVERY_REWARD_COUNT = 5;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void CheckNewDay()
    {
        // Local clock time, not GameTime, decides the day change.
        DateTime now = DateTime.Now;

        // Runs when the stored day-of-year differs from today's, then records today's day so the
        // reset happens once per day.
        if(ObscuredPrefs.GetInt("ad_reward_day") != now.DayOfYear)
        {
            ObscuredPrefs.SetInt("ad_reward_day", now.DayOfYear);

            ObscuredPrefs.SetInt("reward_coin_leave_count", EVERY_REWARD_COUNT);
            ObscuredPrefs.SetInt("reward_ruby_leave_count", EVERY_REWARD_COUNT);
            // Resets the in-memory time only; a later Save is needed to persist it.
            Instance.Set("reward_coin", DateTime.MinValue);
            Instance.Set("reward_ruby", DateTime.MinValue);

            ObscuredPrefs.SetInt("reward_weapon_leave_count", EVERY_REWARD_COUNT);
            ObscuredPrefs.SetInt("reward_cloth_leave_count", EVERY_REWARD_COUNT);
            Instance.Set("reward_normal_gacha_weapon", DateTime.MinValue);
            Instance.Set("reward_normal_gacha_cloth", DateTime.MinValue);

            ObscuredPrefs.SetInt("reward_petstone_leave_count", EVERY_REWARD_COUNT);
            ObscuredPrefs.SetInt("reward_skill_lun_leave_count", EVERY_REWARD_COUNT);
            Instance.Set("reward_petstone", DateTime.MinValue);
            Instance.Set("reward_skill_lun", DateTime.MinValue);
        }
    }

    /// <summary>
    /// Checks only on resume, when ispause is false.
    /// </summary>
    private void OnApplicationPause(bool ispause)
    {
        if (ispause)
            return;

        CheckNewDay();
    }

    public void Load()
    {
        if (dicDate != null)
        {
            // Copies the keys first because the loop assigns dictionary values, which would break
            // a live enumeration of Keys.
            List<string> keys = new List<string>(dicDate.Keys);

            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                string load = string.Format(@"date_{0}", key);
                // A key with no stored string falls back to MinValue, so it reads as never viewed.
                string date = ObscuredPrefs.GetString(load, DateTime.MinValue.ToString(@"yyyy-MM-dd HH:mm:ss"));

                if (dicDate.ContainsKey(key))
                {
                    dicDate[key] = DateTime.Parse(date);
                }
                else
                {
                    dicDate.Add(key, DateTime.Parse(date));
                }
            }
        }
    }

    public void Save()
    {
        foreach (var item in dicDate)
        {
            string key = item.Key;
            ObscuredPrefs.SetString(string.Format(@"date_{0}", key), item.Value.ToString(@"yyyy-MM-dd HH:mm:ss"));
        }
    }

    /// <summary>
    /// Clears memory, seeds every listed name with MinValue, and overwrites each stored date. The
    /// stored leave counts are left unchanged.
    /// </summary>
    public void ReSet()
    {
        dicDate.Clear();
        Init();

        for (int i = 0; i < strADDateName.Length; i++)
        {
            string key = string.Format(@"date_{0}", strADDateName[i]);
            ObscuredPrefs.SetString(key, DateTime.MinValue.ToString(@"yyyy-MM-dd HH:mm:ss"));
        }
    }

    public void Init()
    {
        int nLength = strADDateName.Length;

        for (int i = 0; i < nLength; i++)
        {
            if (!dicDate.ContainsKey(strADDateName[i]))
            {
                dicDate.Add(strADDateName[i], DateTime.MinValue);
            }
        }
    }

    /// <summary>
    /// For a known name this stamps GameTime.Now. An unknown name is only added with MinValue, so
    /// it still reads as never viewed until a second View call.
    /// </summary>
    public void View(string _name)
    {
        if (dicDate.ContainsKey(_name))
        {
            dicDate[_name] = GameTime.Now;
        }
        else
        {
            dicDate.Add(_name, DateTime.MinValue);
        }
    }

    public DateTime Get(string _name)
    {
        if (dicDate.ContainsKey(_name))
        {
            return dicDate[_name];
        }

        return DateTime.MinValue;
    }

    public void Set(string _name, DateTime _date)
    {
        if (dicDate.ContainsKey(_name))
        {
            dicDate[_name] = _date;
        }
        else
        {
            dicDate.Add(_name, _date);
        }
    }

    /// <summary>
    /// Gives the elapsed time since the last view, for example a view 3 minutes ago yields 3
    /// minutes. A never-viewed or unknown name yields a zero span.
    /// </summary>
    public TimeSpan GetSpan(string _name)
    {
        if (dicDate.ContainsKey(_name))
        {
            if (!dicDate[_name].Equals(DateTime.MinValue))
            {
                return GameTime.Now - dicDate[_name];
            }
        }

        return new TimeSpan(0);
    }

    /// <summary>
    /// Returns true when the name was never stamped or is unknown.
    /// </summary>
    public bool IsVaild(string _name)
    {
        if (dicDate.ContainsKey(_name))
        {
            return dicDate[_name].Equals(DateTime.MinValue);
        }

        return true;
    }
}
