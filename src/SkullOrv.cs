/*
 * Handles a skull orb's collisions. Hit points take the owner's attack value on entry and do not
 * stop the orb. Against walls and stones the orb is freed only once its own position lies inside
 * the collider. The Stay handler repeats that test every physics step, so an orb that first grazed
 * the edge is freed as soon as its centre crosses in.
 */
using UnityEngine;

public class SkullOrv : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }

        // Stones are only tested for overlap here; CheckStateAndAction is never called on them.
        if (collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            // Walls and stones free the orb once its centre is inside them, not on first overlap.
            if (collision.OverlapPoint(transform.position))
            {
                ActionBeforeDispose();
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            if (collision.OverlapPoint(transform.position))
            {
                ActionBeforeDispose();
            }
        }
    }
}
