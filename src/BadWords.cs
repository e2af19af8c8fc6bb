using UnityEngine;

/// <summary>
/// Nickname filter over the comma-separated word list "Datas/sensitive", the same list the nickname
/// popups mask with while typing.
/// </summary>
public static class BadWords
{
    static string[] sensitiveWords;

    /// <summary>
    /// True when the name holds any listed word, in any letter case; empty entries are skipped.
    /// </summary>
    public static bool IsBad(string _name)
    {
        if (sensitiveWords == null)
            sensitiveWords = Resources.Load<TextAsset>("Datas/sensitive").text.Trim().Split(',');

        string strLower = _name.ToLower();
        for (int i = 0; i < sensitiveWords.Length; i++)
        {
            string word = sensitiveWords[i].Trim().ToLower();
            if (string.IsNullOrEmpty(word) == false && strLower.Contains(word))
                return true;
        }

        return false;
    }
}
