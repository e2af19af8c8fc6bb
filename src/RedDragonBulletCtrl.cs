/*
 * A pooled monster projectile that frees itself after 3 s unless ended sooner. A pets shield
 * disposes it. A HitPoint takes the owner's attack. A wall or stone turns it toward the stored
 * target at speed 7.5 and switches it to the second sprite. Init must be given the target, and spr
 * needs at least two entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonBulletCtrl : MonsterBulletBaseCtrl
{
    public Sprite[] spr;
    
    private GameObject Target;
    private Coroutine procMove;

    public override void ActionBeforeDispose()
    {
        if (procMove != null)
        {
            StopCoroutine(procMove);
        }
        Pool.Free(gameObject);
    }

    public void Init(GameObject _target)
    {
        Target = _target;
        procMove = StartCoroutine(Move());
        // spr[0] is the launch look; spr[1] marks a bullet redirected by a wall or stone.
        GetComponentInChildren<SpriteRenderer>().sprite = spr[0];
    }

    private IEnumerator Move()
    {
        yield return new WaitForSeconds(3.0f);
        ActionBeforeDispose();
        procMove = null;
    }

    private void Del()
    {
        ActionBeforeDispose();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
        if (collision.CompareTag("HitPoint"))
        {
            // ActionBeforeDispose is handed to ProcessHit as the callback, so removal on hit is
            // decided there.
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose, false);
        }
        else if (collision.CompareTag("Wall")
            || collision.CompareTag("Stone"))
        {
            Vector2 dir = (Target.transform.position - transform.position).normalized;
            // Vector2.Angle is unsigned (0 to 180), so downward directions are mirrored into 180
            // to 360, e.g. dir (0, -1) gives 90, which becomes 270.
            float angl = dir.y < 0 ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
            transform.rotation = Quaternion.Euler(0, 0, angl);
            GetComponent<LinearMovable>().velocity = dir * 7.5f;
            GetComponentInChildren<SpriteRenderer>().sprite = spr[1];
        }
    }
}
