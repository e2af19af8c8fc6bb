/*
 * Handles contacts for a bullet whose dispose step does nothing, so shields, walls, hit point
 * callbacks and stone checks leave it in place. Hit points still take the owner's attack, and
 * stones still run CheckStateAndAction.
 */
using UnityEngine;
public class RedDragonChainBallCtrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt,ActionBeforeDispose);
        }
        else if (collision.CompareTag("Stone"))
        {
            var stoneCtrl = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (stoneCtrl.CheckBulletDispose())
                ActionBeforeDispose();
            stoneCtrl.CheckStateAndAction();
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
    }

}
