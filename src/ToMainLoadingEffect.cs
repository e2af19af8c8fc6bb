using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cover over a scene that has just loaded: Fire fades its Image from the current colour to
/// clear over During seconds (unscaled time), and OnColor first paints it in the given colour.
/// </summary>
public class ToMainLoadingEffect : MonoBehaviour
{
    public float During = 0.5f;

    bool bPlay = false;
    float fTimer = 0f;
    Color colStart;

    public void Fire()
    {
        colStart = GetColor();
        fTimer = 0f;
        bPlay = true;
    }

    public void OnColor(Color _col)
    {
        SetColor(_col);
        Fire();
    }

    void Update()
    {
        if (!bPlay)
            return;

        fTimer += Time.unscaledDeltaTime;
        float t = During > 0f ? Mathf.Min(1f, fTimer / During) : 1f;
        Color colEnd = colStart;
        colEnd.a = 0f;
        SetColor(EaseActions<Color>.EaseLerp(colStart, colEnd, t));

        if (t >= 1f)
            bPlay = false;
    }

    Color GetColor()
    {
        Graphic g = GetComponent<Graphic>();
        return g != null ? g.color : Color.black;
    }

    void SetColor(Color _col)
    {
        Graphic g = GetComponent<Graphic>();
        if (g != null)
            g.color = _col;
    }
}
