using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blends the colour of its Text (see UIAction).
/// </summary>
public class UITextColorAction : UIAction<Color>
{
    protected override Color Ease(Color _start, Color _end, float _t) => EaseActions<Color>.EaseLerp(_start, _end, _t);

    protected override void SetValue(Color _val)
    {
        Text g = GetComponent<Text>();
        if (g != null)
            g.color = _val;
    }
}
