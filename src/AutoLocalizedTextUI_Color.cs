/*
 * Like the plain localized text, but wraps the string in a rich-text color tag. strColor is hex
 * without the leading #, e.g. ff0000.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoLocalizedTextUI_Color : MonoBehaviour
{
    public int[] nSize = { 14 };

    public string strKey = "";

    public string strColor = "";
    void Start()
    {
        Text text = GetComponent<Text>();
        text.fontSize = nSize[(int)LocalizedDiscription.eType];
        text.font = LocalizedDiscription.UseFont;
        if (!string.IsNullOrEmpty(strKey))
            text.text = string.Format("<color=#{0}>{1}</color>", strColor, LocalizedDiscription.GetDiscript(strKey));
    }
}
