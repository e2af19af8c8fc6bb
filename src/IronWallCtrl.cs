/*
 * A wall that runs Init with 8 on each enable and plays a steel-break sound after it breaks.
 */
using UnityEngine;

public class IronWallCtrl : StoneBaseCtrl
{
    #region UNITY LOGIC
    void OnEnable()
    {
        Init(8);
    }
    #endregion

    public override void ActionAfterBroken()
    {
        SoundManager.Instance.Play("sfx_stage_attribute_steel_break_01");
    }
}
