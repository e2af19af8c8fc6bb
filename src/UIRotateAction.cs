using UnityEngine;

/// <summary>
/// Turns its transform (local euler angles, degrees) (see UIAction).
/// </summary>
public class UIRotateAction : UIAction<Vector3>
{
    protected override Vector3 Ease(Vector3 _start, Vector3 _end, float _t)
    {
        return EaseActions<Vector3>.EaseInOutSine(_start, _end, _t);
    }

    protected override void SetValue(Vector3 _val)
    {
        transform.localEulerAngles = _val;
    }
}
