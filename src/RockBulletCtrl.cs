/*
 * Handles a monster rock bullet's collisions. Hit points always take the owner's attack value, and
 * stones always get CheckStateAndAction. Shields, stones and walls free the bullet only when
 * bHitMode is set; otherwise it passes through them.
 */
using UnityEngine;

public class RockBulletCtrl : MonsterBulletBaseCtrl
{
    public bool bHitMode = false;

    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            if (bHitMode)
                ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint"))
        {
            // Hitting a player hit point never frees the rock, even in hit mode.
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }
        else if (collision.CompareTag("Stone"))
        {
            var cSC = collision.gameObject.GetComponent<StoneBaseCtrl>();
            cSC.CheckStateAndAction();

            if (bHitMode)
            {
                ActionBeforeDispose();
            }
        }
        else if (collision.CompareTag("Wall"))
        {
            if (bHitMode)
                ActionBeforeDispose();
        }
    }
}
