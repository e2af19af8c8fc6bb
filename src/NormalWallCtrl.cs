/*
 * A wall that runs Init with a huge value on enable and never reports itself breakable.
 */
using UnityEngine;

public class NormalWallCtrl : StoneBaseCtrl
{
    void OnEnable()
    {
        Init(99999999);
    }

    public override bool IsBrokenable()
    {
        return false;
    }
}
