/*
 * Nickname change input. While the user types, words from a comma-separated list loaded in Start
 * are masked. OnBtnCreate checks the length, punctuation and whitespace, and BadWords, then hands
 * the result state and the text to NicknameChangeCautionPopup and shows it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Linq;

public class NicknameChangePopup : Popup {

    public static NicknameChangePopup instance;
    public InputField iptNick;
    private readonly StringBuilder stringBuilder = new StringBuilder();

    string[] sensitiveWords;

    void Awake()
    {
        instance = this;
        Init();

        iptNick.onValueChanged.AddListener(OnNicknameInputChange);
    }

    void Start()
    {
        var str = Resources.Load<TextAsset>("Datas/sensitive").text.Trim();
        sensitiveWords = str.Split(',');
    }

    /// <summary>
    /// Masks only the first listed word found on each call. Example: "ab" in "xaby" becomes "x**y".
    /// Setting iptNick.text raises onValueChanged again, so any remaining words are masked on the
    /// calls that follow. Empty entries, such as those left by a trailing comma, are skipped.
    /// </summary>
    void OnNicknameInputChange(string inputStr)
    {
        for (var i = 0; i < sensitiveWords.Length; i++)
        {
            var word = sensitiveWords[i];

            if(string.IsNullOrEmpty(word) == false && inputStr.Contains(word))
            {
                stringBuilder.Clear();
                for (var j = 0; j < word.Length; j++)
                {
                    stringBuilder.Append("*");
                }

                iptNick.text = inputStr.Replace(word, stringBuilder.ToString());
                break;
            }
        }   
    }

    public void OnBtnCreate()
    {
        bool bRet = true;

        // 길이 체크
        string strTmp = iptNick.text;

        // Accepts 4 to 24 characters; for example, "abc" and a 25-character name both fail.
        if (strTmp.Length > 24 || strTmp.Length < 4)
        {
            bRet = false;
        }

        // 특수문자 체크
        string str = strTmp;

        if (bRet)
        {
            // Rejects any punctuation or whitespace; "a_b" fails because '_' counts as
            // punctuation.
            if (str.Count(c => char.IsPunctuation(c) || char.IsWhiteSpace(c)) != 0)
            {
                bRet = false;
            }
        }

        // 비속어 체크
        if (bRet)
        {
            if (BadWords.IsBad(strTmp))
            {
                bRet = false;
            }
        }

        // Sets only 0 (rejected) or 1 (confirm); state 2 is never set here.
        NicknameChangeCautionPopup.instance.nState = (bRet == true) ? 1 : 0;
        NicknameChangeCautionPopup.instance.strNick = strTmp;

        NicknameChangeCautionPopup.instance.Show();
    }
}
