/*
 * A singleton that persists across scenes and loads a Google Visualization query response from a
 * sheet, then turns its JSON table into a map from each row's first cell to the rest of that row's
 * cells. GetAllDataFromSheet starts the Get coroutine, which downloads strSheetURL followed by
 * strSheetKey and passes the text, or an empty string on error, to TranslationData.
 * TranslationData fills dicData and then raises After_create_data. GetText reads one translated
 * string by key and language.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using JsonFx.Json;
using UnityEngine;

public class GoogleSheet : MonoBehaviour
{
    public static GoogleSheet Instance;

    //구글시트에 입력한 값 코드
    
    public enum LanguageType_In_Sheet
    {
        /// <summary>
        /// Each enum value is used as an index into a row's value list, so Lang_Kor reads the
        /// sheet's second column and Lang_Eng its third, because the first column is taken as the
        /// key.
        /// </summary>
        Lang_Kor,
        Lang_Eng,
        LanguageType_In_Sheet_End,
    }

    public string strSheetURL = "";
    public string strSheetKey = "";

    public Action After_create_data;

    private string strSheetData = "";
    private Dictionary<string, List<string>> dicData = null;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 모든 데이터 얻어오기, 데이터는 쿼리 문자열로 한꺼번에 얻어옴
    /// </summary>
    public void GetAllDataFromSheet()
    {
        StartCoroutine(Get((Text) => TranslationData(Text)));
    }

    /// <summary>
    /// 쿼리 문자열 => 데이터로 변환하는 함수
    /// </summary>
    /// <param name="_data"></param>
    public void TranslationData(string _data)
    {
        if (!string.IsNullOrEmpty(_data))
        {
            strSheetData = _data;

            // The response is JSON wrapped in this callback prefix and a closing ");". Both are
            // cut away so that JsonReader gets only the JSON object.
            string strStartQuery = "/*O_o*/\ngoogle.visualization.Query.setResponse(";
            string strEndQuery = ");";
            int nStartIndex = strSheetData.IndexOf(strStartQuery);
            strSheetData = strSheetData.Remove(nStartIndex, strStartQuery.Length);

            // LastIndexOf removes only the final ");", so the same characters inside the JSON text
            // are left in place.
            int nEndIndex = strSheetData.LastIndexOf(strEndQuery);
            strSheetData = strSheetData.Remove(nEndIndex, strEndQuery.Length);

            var dicParsingData = JsonReader.Deserialize<Dictionary<string, object>>(strSheetData);

            var dicSheetData = dicParsingData["table"] as Dictionary<string, object>;

            var liSheetData = dicSheetData["rows"] as Dictionary<string, object>[];

            dicData = new Dictionary<string, List<string>>();
            // Starts at 1, so the first row in the response is skipped.
            for (int i = 1; i < liSheetData.Length; i++)
            {
                // The first value of each row object is its array of cells, and each cell's "v"
                // entry holds that cell's value.
                var dicTempData = new List<object>(liSheetData[i].Values)[0] as Dictionary<string, object>[];
                string strKey = Convert.ToString(dicTempData[0]["v"]);
                List<string> liString = new List<string>();
                for (int j = 1; j < dicTempData.Length; j++)
                {
                    string strValue = Convert.ToString(dicTempData[j]["v"]);
                    liString.Add(strValue);
                }
                // Dictionary.Add throws ArgumentException if two rows share the same key.
                dicData.Add(strKey, liString);
            }
        }

        // The callback also runs when _data was empty. In that case dicData is left as it was,
        // which is null before the first successful load.
        if (After_create_data != null)
        {
            After_create_data();
        }
    }

 

    /// <summary>
    /// 쿼리 요청 함수
    /// </summary>
    /// <returns></returns>
    IEnumerator Get(Action<string> _after)
    {
        string strURL = string.Format("{0}{1}", strSheetURL, strSheetKey);
        WWW www = new WWW(strURL);
        // Yielding the WWW object suspends the coroutine until the request finishes.
        yield return www;

        if(_after != null)
        {
            if (www.isDone && www.error == null)
            {
                string data = Encoding.UTF8.GetString(www.bytes);
                _after(data);
            }
            else
            {
                _after("");
            }
        }
    }

    /// <summary>
    /// 번역 텍스트 얻어오기
    /// </summary>
    /// <param name="_key"></param>
    /// <param name="_type"></param>
    /// <returns></returns>
    public string GetText(string _key, LanguageType_In_Sheet _type)
    {
        if (dicData == null)
        {
            return "";
        }
        else
        {
            // An unknown key throws KeyNotFoundException. The empty string is returned only while
            // no data has been loaded.
            return dicData[_key][(int)_type];
        }
    }
}
