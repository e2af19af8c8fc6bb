using UnityEngine;

/// <summary>
/// While enabled, scales its transform from startScale to endScale and back, duration seconds each
/// way, on unscaled time. Restart begins again from startScale.
/// </summary>
public class UITweenScale : MonoBehaviour
{
    public Vector3 startScale = Vector3.one;
    public Vector3 endScale = new Vector3(1.2f, 1.2f, 1f);
    public float duration = 0.25f;

    float fTimer = 0f;

    public void Restart()
    {
        fTimer = 0f;
        transform.localScale = startScale;
    }

    void Update()
    {
        fTimer += Time.unscaledDeltaTime;
        float t = duration > 0f ? fTimer / duration : 1f;
        transform.localScale = EaseActions<Vector3>.EaseOutQuad(startScale, endScale, 1f - Mathf.Abs(t % 2f - 1f));
    }
}
