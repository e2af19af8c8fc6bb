using UnityEngine;

/// <summary>
/// Moves the anchored position (local position without a RectTransform) (see UIAction).
/// </summary>
public class UIPositionAction : UIAction<Vector3>
{
    protected override Vector3 Ease(Vector3 _start, Vector3 _end, float _t)
    {
        return EaseActions<Vector3>.EaseInOutQuad(_start, _end, _t);
    }

    protected override void SetValue(Vector3 _pos)
    {
        RectTransform rt = GetComponent<RectTransform>();
        if (rt != null)
            rt.anchoredPosition3D = _pos;
        else
            transform.localPosition = _pos;
    }
}
