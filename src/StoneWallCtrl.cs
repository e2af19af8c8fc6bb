/*
 * A stone wall that resets to 5 HP on each enable and plays a break sound.
 */
using UnityEngine;
using DG.Tweening;

public class StoneWallCtrl : StoneBaseCtrl
{
    void OnEnable()
    {
        Init(5);
    }

    public override void ActionAfterBroken()
    {
        SoundManager.Instance.Play("sfx_stage_attribute_stone_break_01");
    }
}
