/*
 * Loads a comma-separated language sheet from Resources into a key-to-strings table and serves
 * localized text through static lookups. Awake stores the single instance and loads the font,
 * Start parses the sheet and keeps the object across scene loads, and the static GetDiscript calls
 * read that instance, so they depend on Awake having run. The active language is held in the
 * static eType, which is chosen from the system language during parsing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizedDiscription : MonoBehaviour
{
    /// <summary>
    /// These values double as column indexes into each row's string list once the key column is
    /// removed: 0 Korean, 1 English, 2 Simplified Chinese.
    /// </summary>
    public enum Local_Type
    {
        Local_Kor = 0,
        Local_Eng = 1,
        Local_ChS = 2,
        Local_Type_End = 3,
    }


    public static Local_Type eType = Local_Type.Local_Kor;

    // 빌드 종류 (RobySceneCtrl : 이벤트 버튼은 RELEASE 에서만)
    public enum SERVER_TYPE { DEV, RELEASE }
    public static SERVER_TYPE eServerType = SERVER_TYPE.RELEASE;


    Dictionary<string, List<string>> dicDiscript = new Dictionary<string, List<string>>();
    private static LocalizedDiscription Instance;

    public static Font UseFont { get; private set; }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        Instance = this;

        UseFont = Resources.Load<Font>("Font/arial");
    }

    // Start is called before the first frame update
    void Start()
    {
        Init("Datas/BELNEZA_LittleMage_Language - LanguageSheet");
    
        DontDestroyOnLoad(gameObject);
    }

    void Init(string _filename, char _split = ',')
    {
        TextAsset textAsset = Resources.Load<TextAsset>(_filename);
        eType = Local_Type.Local_Kor;
        // Every language other than Korean and the two Chinese values, including Unknown, falls
        // back to English.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean:
                eType = Local_Type.Local_Kor;
                break;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                eType = Local_Type.Local_ChS;
                break;
            case SystemLanguage.English: 
            case SystemLanguage.Unknown:
            default:
                eType = Local_Type.Local_Eng;
                break;
        }

        if (textAsset != null)
        {
            string[] strTempLine = textAsset.text.Split('\n');
            for (int i = 1; i < strTempLine.Length; i++)
            {
                string[] strTemp = strTempLine[i].Split(_split);
                List<string> strTempList = new List<string>(strTemp);
                string strKey = strTemp[0];
                for (int j = 0; j < strTempList.Count; ++j)
                {
                    strTempList[j] = strTempList[j].Replace("{c}", ","); // 원래 구분자는 commer 여서 대체
                    strTempList[j] = strTempList[j].Replace("{dq}", "\"");
                    strTempList[j] = strTempList[j].Replace("\\n", "\n");
                }

                strTempList.RemoveAt(0); // 키 값을 지워서 언어별 문자열만 남겨둠

                // When a key appears twice, the first row is kept and the repeated key is logged
                // as an error.
                if (!dicDiscript.ContainsKey(strKey))
                {
                    dicDiscript.Add(strKey, strTempList);
                }
                else
                {
                    Debug.LogError(strKey);
                }
            }
        }
    }

    public static string GetDiscript(string _key)
    {
        return GetDiscript(_key, eType);
    }

    /// <summary>
    /// Example: the row "k,A,B,C" is stored as ["A","B","C"], so Local_Eng (1) returns "B". An
    /// unknown key returns "can't find key" instead of throwing.
    /// </summary>
    public static string GetDiscript(string _key, Local_Type _type)
    {
        string str = "";
        if (Instance.dicDiscript.ContainsKey(_key))
        {
            List<string> disc = new List<string>();

            if (Instance.dicDiscript.TryGetValue(_key, out disc))
            {
                str = disc[(int) _type];
            }
            else
            {
                str = "can't find localized text";
            }
        }
        else
        {
            str = "can't find key";
        }

        return str;
    }
}
