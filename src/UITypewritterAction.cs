using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Types End into its Text one character every fInterval seconds (unscaled time); IsDone turns
/// true when the whole text shows.
/// </summary>
public class UITypewritterAction : MonoBehaviour
{
    public enum CodeType
    {
        Code_Kor,
        Code_NoneKor,
    }

    // Korean or other text; both kinds are typed a character at a time here.
    public CodeType eCodeType = CodeType.Code_Kor;
    public string End = "";
    public float fInterval = 0.035f;

    public bool IsDone { get; private set; }

    bool bPlay = false;
    float fTimer = 0f;
    int nCount = 0;

    /// <summary>
    /// true starts over from an empty text; a finished action always starts over.
    /// </summary>
    public void Play(bool _bReset = false)
    {
        if (_bReset || IsDone)
        {
            fTimer = 0f;
            nCount = 0;
        }

        IsDone = false;
        bPlay = true;
        SetText();
    }

    public void Stop()
    {
        bPlay = false;
    }

    void Update()
    {
        if (!bPlay)
            return;

        // The interval may change while typing (the speed-up button), so it is read per character.
        fTimer += Time.unscaledDeltaTime;
        while (fTimer >= fInterval && nCount < End.Length)
        {
            fTimer -= fInterval;
            nCount++;
        }
        SetText();
    }

    void SetText()
    {
        GetComponent<Text>().text = End.Substring(0, nCount);

        if (nCount >= End.Length)
        {
            bPlay = false;
            IsDone = true;
        }
    }
}
