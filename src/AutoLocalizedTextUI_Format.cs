/*
 * At Start, sets size and font, then fills the literal format strForm with each strArgKey entry's
 * localized text in order, so {0} takes the first key's text. An empty strForm leaves the text
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AutoLocalizedTextUI_Format : MonoBehaviour
{
    public byte[] nSize = { 14 };

    public string strForm = "";

    public string[] strArgKey;
    void Start()
    {
        Text text = GetComponent<Text>();
        text.fontSize = nSize[(int)LocalizedDiscription.eType];
        text.font = LocalizedDiscription.UseFont;

        if (!string.IsNullOrEmpty(strForm))
        {
            List<object> _list = new List<object>();
            for (int i = 0; i < strArgKey.Length; i++)
            {
                _list.Add(LocalizedDiscription.GetDiscript(strArgKey[i]));
            }
            text.text = string.Format(strForm, _list.ToArray());
        }

    }
}
