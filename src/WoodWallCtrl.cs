/*
 * A wall that re-runs the base Init(3) whenever it is enabled and plays a wood-break sound after
 * it breaks.
 */
using UnityEngine;

public class WoodWallCtrl : StoneBaseCtrl
{
    void OnEnable()
    {
        Init(3);
    }

    public override void ActionAfterBroken()
    {
        SoundManager.Instance.Play("sfx_stage_attribute_wood_break_01");
    }
}
