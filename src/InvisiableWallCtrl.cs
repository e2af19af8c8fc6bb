/*
 * A wall that runs Init with a huge value on enable and returns false from both overrides.
 */
using UnityEngine;

public class InvisiableWallCtrl : StoneBaseCtrl
{
    void OnEnable()
    {
        Init(999999999);
    }

    public override bool IsBrokenable()
    {
        return false;
    }

    public override bool CheckBulletDispose()
    {
        return false;
    }
}
