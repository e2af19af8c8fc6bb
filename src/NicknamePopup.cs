/*
 * Nickname creation input. While the user types, words from a comma-separated list loaded in Start
 * are masked. OnBtnCreate checks the length, punctuation and whitespace, and BadWords, then hands
 * the result state and the text to NicknameCautionPopup and shows it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Linq;

public class NicknamePopup : Popup {

    public static NicknamePopup instance;
    public InputField iptNick;
    private readonly StringBuilder stringBuilder = new StringBuilder();
    string[] sensitiveWords;

    // Use this for initialization	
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
    /// Masks only the first listed word found on each call, replacing it with one '*' per
    /// character. Assigning iptNick.text raises onValueChanged again, so any remaining words are
    /// masked on later calls.
    /// </summary>
    void OnNicknameInputChange(string inputStr)
    {
        for (var i = 0; i < sensitiveWords.Length; i++)
        {
            var word = sensitiveWords[i];

            if (string.IsNullOrEmpty(word) == false && inputStr.Contains(word))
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

        // Accepts 2 to 12 characters; a 1-character or a 13-character name fails.
        if (strTmp.Length > 12 || strTmp.Length < 2)
        {
            bRet = false;
        }

        // 특수문자 체크
        string str = strTmp;

        if (bRet)
        {
            // Rejects any punctuation or whitespace; for example, "a b" and "a.b" both fail.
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
        NicknameCautionPopup.instance.nState = (bRet == true) ? 1 : 0;
        NicknameCautionPopup.instance.strNick = strTmp;

        NicknameCautionPopup.instance.Show();
    }
}
