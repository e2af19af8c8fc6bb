using UnityEngine;

/// <summary>
/// Pops a panel open: Fire scales it from Start to End over During seconds (unscaled time) with a
/// small overshoot.
/// </summary>
public class PanelAnim : MonoBehaviour
{
    public Vector3 Start = new Vector3(0.8f, 0.8f, 1f);
    public Vector3 End = Vector3.one;
    public float During = 0.25f;

    bool bPlay = false;
    float fTimer = 0f;

    public void Fire()
    {
        fTimer = 0f;
        bPlay = true;
        transform.localScale = Start;
    }

    void Update()
    {
        if (!bPlay)
            return;

        fTimer += Time.unscaledDeltaTime;
        float t = During > 0f ? Mathf.Min(1f, fTimer / During) : 1f;
        transform.localScale = EaseActions<Vector3>.EaseOutBack(Start, End, t);

        if (t >= 1f)
            bPlay = false;
    }
}
