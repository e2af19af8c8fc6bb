/*
 * Monster bullet that returns to the pool on pet shields, walls and stones that request it, and
 * deals the owner's attack to HitPoints. It has no camera-exit check, so only collisions recycle
 * it.
 */
using UnityEngine;


public class DragonianBulletCtrl : MonsterBulletBaseCtrl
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
            // Disposing does not skip CheckStateAndAction; the stone still reacts.
            if (ctrl.CheckBulletDispose())
                ActionBeforeDispose();
            ctrl.CheckStateAndAction();
        }
        else if(collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
    }
}
