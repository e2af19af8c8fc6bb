/*
 * Monster bullet that passes the owner's attack to any HitPoint it touches and disposes on pet
 * shields, walls and stones that ask for it. Disposing also stops the owner's Flower coroutine
 * before pooling.
 */
using UnityEngine;

public class BigBeeBullet2Ctrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        // Stopping by name only affects a coroutine the owner started with the string "Flower".
        Owner.GetComponent<BigBee2Ctrl>().StopCoroutine("Flower");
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
            if (ctrl.CheckBulletDispose())
                ActionBeforeDispose();
            ctrl.CheckStateAndAction();
        }else if(collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
    }
}
