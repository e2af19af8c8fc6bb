/*
 * Straight monster bullet that returns to the pool on a pet shield, a wall, or a stone that asks
 * for disposal, or when it leaves the MainCamera trigger. It passes the owner's attack to any
 * HitPoint it meets.
 */
using UnityEngine;

public class Bullet2Ctrl : MonsterBulletBaseCtrl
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
            if (ctrl.CheckBulletDispose())
                ActionBeforeDispose();
            ctrl.CheckStateAndAction();
        }else if(collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();

        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        // Exiting the MainCamera-tagged trigger recycles bullets that never hit anything.
        if (collision.CompareTag("MainCamera"))
        {
            ActionBeforeDispose();
        }
    }
}
