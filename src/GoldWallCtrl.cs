/*
 * Unbreakable stone re-initialised with a huge value on each enable.
 */
using UnityEngine;

public class GoldWallCtrl : StoneBaseCtrl
{
    void OnEnable() {
        Init(99999999);
    }

    public override bool IsBrokenable()
    {
        return false;
    }
}
