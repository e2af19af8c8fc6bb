using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 리소스 폴더 내의 csv파일을 읽는 스크립트
/// </summary>
public class CSVReader
{
    private List<List<string>> Sheet = new List<List<string>>();
    private int nRowCount;
    private int nColCount;

    public int RowCount { get { return nRowCount; } }
    public int ColCount { get { return nColCount; } }

    public bool Load(string _filename, char _split = ',')
    {
        bool ret = false;

        // _filename is a Resources path without the file extension. Load returns false when no
        // asset is found.
        TextAsset data = Resources.Load<TextAsset>(_filename);
        ret = data != null;

        if (ret)
        {
            // Rows are split on '\n' only, so a file with Windows line endings keeps a '\r' at the
            // end of the last cell. A trailing newline adds a final row with one empty cell.
            string[] str = data.text.Split('\n');

            for (int i = 0; i < str.Length; i++)
            {
                // Quoted fields are not handled, so a comma inside quotes still splits the cell.
                string[] temp = str[i].Split(_split);
                List<string> column = new List<string>();
                for (int j = 0; j < temp.Length; j++)
                {
                    column.Add(temp[j]);
                }
                Sheet.Add(column);
            }

            nRowCount = Sheet.Count;
            // ColCount comes from the first row only; later rows may be shorter or longer.
            nColCount = Sheet[0].Count;
        }

        return ret;
    }

    /// <summary>
    /// 숫자 형태의 텍스트가 들어있는 칼럼을 얻는다.
    /// </summary>
    /// <param name="_r">Sheet의 Row(0base)</param>
    /// <param name="_c">Sheet의 Column(0base)</param>
    /// <returns></returns>
    public int GetInt(int _r, int _c)
    {
        int ret = 0;
        // A cell that is empty or not a number reads as 0. An index out of range still throws.
        if(int.TryParse(Sheet[_r][_c], out ret))
        {
            return ret;
        }
        return 0;
    }

    /// <summary>
    /// 숫자 형태의 텍스트가 들어있는 칼럼을 얻는다.
    /// </summary>
    /// <param name="_r">Sheet의 Row(0base)</param>
    /// <param name="_c">Sheet의 Column(0base)</param>
    /// <returns></returns>
    public float GetFloat(int _r, int _c)
    {
        float ret = 0f;
        if (float.TryParse(Sheet[_r][_c], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ret))
        {
            return ret;
        }
        return 0f;
    }


    /// <summary>
    /// 텍스트 형태의 텍스트가 들어있는 칼럼을 얻는다.
    /// </summary>
    /// <param name="_r">Sheet의 Row(0base)</param>
    /// <param name="_c">Sheet의 Column(0base)</param>
    /// <returns></returns>
    public string GetString(int _r, int _c)
    {
        return Sheet[_r][_c];
    }
}
