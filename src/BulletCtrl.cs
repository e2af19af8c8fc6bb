/*
 * Monster bullet with the shared contact rules: pet shields, walls and stones that call for it
 * return it to the pool, and HitPoint contact deals the owner's attack. Exiting the MainCamera
 * trigger also recycles it.
 */
using UnityEngine;

public class BulletCtrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose, false);
        }else if(collision.CompareTag("Stone"))
        {
            StoneBaseCtrl ctrl = collision.gameObject.GetComponent<StoneBaseCtrl>();
            // A stone can absorb the bullet and still run its own state reaction afterward.
            if (ctrl.CheckBulletDispose())
                ActionBeforeDispose();
            ctrl.CheckStateAndAction();
        }
        else if(collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("MainCamera"))
        {
            ActionBeforeDispose();
        }
    }
}
