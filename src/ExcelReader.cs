/*
 * Opens an .xls or .xlsx workbook from a file path with NPOI and caches each named sheet in a
 * dictionary, so that the typed getters can read a cell by sheet name, row and column. Load must
 * run before any getter, because the getters only look sheets up in that cache. Rows and columns
 * are 0-based, as NPOI indexes them.
 */
using System.Collections.Generic;
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;

/// <summary>
/// NPOI.dll을 적용한 Excel Reader Script
/// </summary>
public class ExcelReader
{
    private IWorkbook WorkBook;
    /// <summary>
    /// Sheets are keyed by their name in the workbook; calling Load again adds the new workbook's
    /// sheets to the same dictionary.
    /// </summary>
    private Dictionary<string, NPOI.SS.UserModel.ISheet> Sheets = new Dictionary<string, NPOI.SS.UserModel.ISheet>();

    public string GetExtension(string _path)
    {
        // For "data/table.xlsx", Path.GetExtension gives ".xlsx", and splitting on '.' and taking
        // index 1 gives "xlsx". The comparisons in Load are case-sensitive, so "XLSX" matches
        // neither branch.
        return System.IO.Path.GetExtension(_path).Split('.')[1];
    }

    public void Load(string _path)
    {
        using (var stream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            string extension = GetExtension(_path);
            if(extension == "xls")
            {
                WorkBook = new HSSFWorkbook(stream);
            }
            else if(extension == "xlsx")
            {
                WorkBook = new XSSFWorkbook(stream);
            }

            for(int i = 0; i < WorkBook.NumberOfSheets; i++)
            {
                string sheetName = WorkBook.GetSheetName(i);

                if (!string.IsNullOrEmpty(sheetName))
                {
                    NPOI.SS.UserModel.ISheet sheet = null;
                    // A name that is already cached keeps its first sheet, so a later workbook
                    // with a sheet of the same name does not replace it.
                    if (!Sheets.TryGetValue(sheetName, out sheet))
                    {
                        sheet = WorkBook.GetSheet(sheetName);
                        Sheets.Add(sheetName, sheet);
                    }
                }
            }
            stream.Close();
        }
    }

    public NPOI.SS.UserModel.ISheet GetSheet(string _sheet)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown name rather than
        // returning null.
        return Sheets[_sheet];
    }

    public int GetInt(string _sheet, int _row, int _col)
    {
        NPOI.SS.UserModel.ISheet curSheet = GetSheet(_sheet);
        if(curSheet!=null)
        {
            // NumericCellValue is a double, and the cast truncates toward zero, so 2.9 becomes 2.
            return (int)curSheet.GetRow(_row).GetCell(_col).NumericCellValue;
        }

        return 0;
    }

    public float GetFloat(string _sheet, int _row, int _col)
    {
        NPOI.SS.UserModel.ISheet curSheet = GetSheet(_sheet);
        if (curSheet != null)
        {
            return (float)curSheet.GetRow(_row).GetCell(_col).NumericCellValue;
        }

        return 0f;
    }

    public string GetString(string _sheet, int _row, int _col)
    {
        NPOI.SS.UserModel.ISheet curSheet = GetSheet(_sheet);
        if (curSheet != null)
        {
            return curSheet.GetRow(_row).GetCell(_col).StringCellValue;
        }

        return "";
    }
}
