using UnityEngine;

/// <summary>
/// While enabled, turns its transform from startAngle to endAngle (local euler angles, degrees)
/// every duration seconds, over and over, on unscaled time. Restart begins again from startAngle.
/// </summary>
public class UITweenRotate : MonoBehaviour
{
    public Vector3 startAngle = Vector3.zero;
    public Vector3 endAngle = new Vector3(0f, 0f, -360f);
    public float duration = 2f;

    float fTimer = 0f;

    public void Restart()
    {
        fTimer = 0f;
        transform.localEulerAngles = startAngle;
    }

    void Update()
    {
        fTimer += Time.unscaledDeltaTime;
        float t = duration > 0f ? fTimer / duration % 1f : 1f;
        transform.localEulerAngles = EaseActions<Vector3>.EaseLerp(startAngle, endAngle, t);
    }
}
