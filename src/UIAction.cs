using UnityEngine;

/// <summary>
/// The UI actions' common run: from Start to End over During seconds after Delay, on unscaled time so it
/// also runs in popups shown at timeScale 0; IsDone turns true at End. Each action eases and applies its own
/// value.
/// </summary>
public abstract class UIAction<T> : MonoBehaviour
{
    public T Start;
    public T End;
    public float Delay = 0f;
    public float During = 1f;

    public bool IsDone { get; private set; }

    bool bPlay = false;
    float fTimer = 0f;

    /// <summary>
    /// true starts over from Start; a finished action always starts over, a stopped one goes on.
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

    /// <summary>
    /// 정지 후 시작 값으로 되돌림
    /// </summary>
    public void ReSet()
    {
        Stop();
        IsDone = false;
        fTimer = 0f;
        SetValue(Start);
    }

    void Update()
    {
        if (!bPlay)
            return;

        fTimer += Time.unscaledDeltaTime;
        float t = During > 0f ? Mathf.Max(0f, fTimer - Delay) / During : 1f;
        if (t >= 1f)
        {
            t = 1f;
            bPlay = false;
            IsDone = true;
        }

        SetValue(Ease(Start, End, t));
    }

    protected abstract T Ease(T _start, T _end, float _t);
    protected abstract void SetValue(T _val);
}
