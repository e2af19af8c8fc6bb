using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While enabled, blends its Image or Text from startColor to endColor and back, duration seconds
/// each way, on unscaled time. Restart begins again from startColor.
/// </summary>
public class UITweenColor : MonoBehaviour
{
    public Color startColor = Color.white;
    public Color endColor = Color.white;
    public float duration = 1f;

    float fTimer = 0f;

    public void Restart()
    {
        fTimer = 0f;
        SetValue(startColor);
    }

    void Update()
    {
        fTimer += Time.unscaledDeltaTime;
        float t = duration > 0f ? fTimer / duration : 1f;
        SetValue(EaseActions<Color>.EaseLerp(startColor, endColor, 1f - Mathf.Abs(t % 2f - 1f)));
    }

    void SetValue(Color _val)
    {
        Graphic g = GetComponent<Graphic>();
        if (g != null)
            g.color = _val;
    }
}
