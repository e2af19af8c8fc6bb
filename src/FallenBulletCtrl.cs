/*
 * Handles a pooled monster bullet's 2D trigger contacts. Pet shields and walls free it to its pool
 * at once. A hit point takes the owner's attack value and then, through a callback, the bullet may
 * put the player into lava before it is freed. On a stone, the stone decides whether the bullet is
 * freed, and the stone then runs its own state check.
 */
using UnityEngine;

public class FallenBulletCtrl : MonsterBulletBaseCtrl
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
            // The player's hit point is a child; the PlayerCtrl is on its Owner.
            var goObj = collision.GetComponent<HitPoint>().Owner;
            // Damage uses the owner MonsterBase's fAtt. When ProcessHit invokes the lambda, it
            // always frees the bullet, and it runs the lava step only if the player is not already
            // flagged as in lava.
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, () =>
            {
                if (goObj.GetComponent<PlayerCtrl>()&& !goObj.GetComponent<PlayerCtrl>().info.bInLava)
                {
                    goObj.GetComponent<PlayerCtrl>().info.bInLava = true;
                    goObj.GetComponent<PlayerCtrl>().StartCoroutine("InLava");
                    goObj.GetComponent<PlayerCtrl>().info.bInLava = false;
                }
                ActionBeforeDispose();
            });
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
