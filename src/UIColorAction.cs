using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blends the colour of its Image or Text (see UIAction).
/// </summary>
public class UIColorAction : UIAction<Color>
{
    protected override Color Ease(Color _start, Color _end, float _t)
    {
        return EaseActions<Color>.EaseLerp(_start, _end, _t);
    }

    protected override void SetValue(Color _val)
    {
        Graphic g = GetComponent<Graphic>();
        if (g != null)
            g.color = _val;
    }
}
