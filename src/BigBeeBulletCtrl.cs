/*
 * Homing monster bullet. Init starts a coroutine that steers straight at the target every frame at
 * a fixed speed, stops once within half a unit, and then blinks the sprite. Contact returns it to
 * the pool on shields, walls and stones that request disposal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigBeeBulletCtrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
    }

    public void Init(GameObject _target)
    {
        StartCoroutine(Homming(_target));
    }

    IEnumerator Homming(GameObject _target)
    {
        float dist = 0;
        // The loop waits a frame before measuring, so the bullet always moves at least once, and
        // it re-aims every frame until the distance falls below 0.5.
        do
        {
            yield return null;
            Vector2 delta = _target.transform.position - transform.position;
            dist = Vector2.Distance(_target.transform.position, transform.position);

            float deg = (delta.y < 0) ? 360 - Vector2.Angle(Vector2.right, delta) : Vector2.Angle(Vector2.right, delta);
            delta.Normalize();
            GetComponent<LinearMovable>().velocity = delta * 5.04f;
            transform.rotation = Quaternion.Euler(0, 0, deg);
        } while (dist >= 0.5f);

        GetComponent<LinearMovable>().velocity = Vector2.zero;
        StartCoroutine(Timer());
    }

    IEnumerator Timer()
    {
        // Color is a struct copy, so each change must be written back to the renderer.
        var col = GetComponentInChildren<SpriteRenderer>().color;
        // Alpha becomes 0, 1, 0 at 0.25 second steps and is then restored to 1, which gives two
        // blinks over 0.75 seconds.
        for(int i = 0; i < 3; ++i)
        {
            yield return new WaitForSeconds(0.25f);
            col.a = (i%2) * 1f;
            GetComponentInChildren<SpriteRenderer>().color = col;
        }
        col.a = 1;
        GetComponentInChildren<SpriteRenderer>().color = col;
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
