/*
 * At Start, sets this Text's size and font for the current language type and, when a key is given,
 * its localized string.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoLocalizedTextUI : MonoBehaviour
{
    public byte[] nSize = { 14 };

    public string strKey = "";
    void Start()
    {
        Text text = GetComponent<Text>();
        text.fontSize = nSize[(int)LocalizedDiscription.eType];
        text.font = LocalizedDiscription.UseFont;
        if (!string.IsNullOrEmpty(strKey))
            text.text = LocalizedDiscription.GetDiscript(strKey);
    }
}
