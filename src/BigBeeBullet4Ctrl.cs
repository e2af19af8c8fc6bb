/*
 * Wing bullet with the usual bee contact rules, except that it deactivates itself instead of going
 * back to the pool, so BigBeeBullet5Ctrl.Init can reactivate and relaunch the same object.
 */
using UnityEngine;

public class BigBeeBullet4Ctrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        gameObject.SetActive(false);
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

            ctrl.CheckStateAndAction();
        }
        else if(collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
    }
}
