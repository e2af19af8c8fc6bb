/*
 * Plays a delayed area strike. Init keeps the polygon collider off for 1.01 s, then enables it for
 * a 0.1 s damage window, and after that the effect returns itself to the pool. Anything it touches
 * in that window may free it earlier: shields, walls, hit points, and stones that report the
 * bullet is used up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrollEffect1Ctrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init()
    {
        StartCoroutine(Timer());
    }

    IEnumerator Timer()
    {
        // The collider is disabled during the wind-up, so no trigger callback can fire before the
        // strike lands.
        GetComponent<PolygonCollider2D>().enabled = false;

        yield return new WaitForSeconds(1.01f);

        GetComponent<PolygonCollider2D>().enabled = true;

        yield return new WaitForSeconds(0.1f);

        ActionBeforeDispose();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, () => ActionBeforeDispose());
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            var cSC = collision.gameObject.GetComponent<StoneBaseCtrl>();

            // The stone decides whether the effect is consumed, but CheckStateAndAction runs in
            // either case.
            if (cSC.CheckBulletDispose())
            {
                ActionBeforeDispose();
            }

            cSC.CheckStateAndAction();
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
    }
}
