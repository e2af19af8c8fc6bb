using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The coupon codes CouponPresentPopup knows, each being its own key, and whether a code is used
/// (ObscuredPrefs "coupon_&lt;code&gt;": 0 unused, 1 used).
/// </summary>
public static class CouponDB
{
    static readonly List<string> liCodes = new List<string>()
    {
        "2844", "4318", "1838", "3226", "9098", "1228", "9018", "2084", "3128",
        "2297", "8081", "7760", "8551", "8439", "9217", "4568", "5583", "2939",
    };

    /// <summary>
    /// True for a known code.
    /// </summary>
    public static bool Compare(string _code)
    {
        return liCodes.Contains(_code);
    }

    /// <summary>
    /// True when the typed code is the one kept under _key.
    /// </summary>
    public static bool Compare(string _key, string _input)
    {
        return Compare(_key) && _key.Equals(_input);
    }

    public static int GetState(string _code)
    {
        return ObscuredPrefs.GetInt(string.Format("coupon_{0}", _code), 0);
    }

    public static void SetState(string _code, int _state)
    {
        ObscuredPrefs.SetInt(string.Format("coupon_{0}", _code), _state);
    }
}
