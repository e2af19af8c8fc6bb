/*
 * A pooled bullet freed on a pet shield or wall, or once a hit point's ProcessHit calls back after
 * taking the owner's attack. On a stone it is freed when CheckBulletDispose returns true, and the
 * stone's CheckStateAndAction runs either way.
 */
using UnityEngine;
public class GBLRoad_B : MonsterBulletBaseCtrl
{

    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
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
