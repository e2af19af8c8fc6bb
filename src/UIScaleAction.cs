using UnityEngine;

/// <summary>
/// Scales its transform (local scale), with a small overshoot before it settles (see UIAction).
/// </summary>
public class UIScaleAction : UIAction<Vector3>
{
    protected override Vector3 Ease(Vector3 _start, Vector3 _end, float _t)
    {
        return EaseActions<Vector3>.EaseOutBack(_start, _end, _t);
    }

    protected override void SetValue(Vector3 _val)
    {
        transform.localScale = _val;
    }
}
