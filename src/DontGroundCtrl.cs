/*
 * Stone re-initialised with a huge value on each enable; it reports itself unbreakable and returns
 * false from the bullet-dispose check.
 */
using UnityEngine;

public class DontGroundCtrl : StoneBaseCtrl
{
    void OnEnable() {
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
