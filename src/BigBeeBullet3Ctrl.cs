/*
 * Plain monster bullet that returns to the pool on a pet shield, a wall, or a stone whose
 * CheckBulletDispose is true. It hands the owner's attack value to any HitPoint it touches.
 */
using UnityEngine;

public class BigBeeBullet3Ctrl : MonsterBulletBaseCtrl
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
        }
        else if(collision.CompareTag("Stone"))
        {
            StoneBaseCtrl ctrl = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (ctrl.CheckBulletDispose())
                ActionBeforeDispose();

            // The stone reacts whether or not the bullet was disposed just before.
            ctrl.CheckStateAndAction();
        }
        else if(collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
    }
}
