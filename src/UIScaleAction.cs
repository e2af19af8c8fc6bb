using UnityEngine;

/// <summary>
/// Scales its transform from Start to End (local scale) over During seconds after Delay, with a
/// small overshoot before it settles. Unscaled time, so it also runs in popups shown at timeScale
/// 0. bLoop repeats it, and with bPingPong it goes back and forth; otherwise IsDone turns true at
/// End.
/// </summary>
public class UIScaleAction : MonoBehaviour
{
    public Vector3 Start;
    public Vector3 End;
    public float Delay = 0f;
    public float During = 1f;
    public bool bLoop = false;
    public bool bPingPong = false;

    public bool IsDone { get; private set; }

    bool bPlay = false;
    float fTimer = 0f;

    /// <summary>
    /// true starts over from Start; without it a stopped action goes on from where it stood.
    /// </summary>
    public void Play(bool _bReset = false)
    {
        if (_bReset || IsDone)
            fTimer = 0f;

        IsDone = false;
        bPlay = true;
    }

    public void Stop()
    {
        bPlay = false;
    }

    void Update()
    {
        if (!bPlay)
            return;

        fTimer += Time.unscaledDeltaTime;
        float t = During > 0f ? Mathf.Max(0f, fTimer - Delay) / During : 1f;
        if (t >= 1f)
        {
            if (!bLoop)
            {
                t = 1f;
                bPlay = false;
                IsDone = true;
            }
            else
            {
                t = bPingPong ? 1f - Mathf.Abs(t % 2f - 1f) : t % 1f;
            }
        }

        SetValue(EaseActions<Vector3>.EaseOutBack(Start, End, t));
    }

    void SetValue(Vector3 _val)
    {
        transform.localScale = _val;
    }
}
