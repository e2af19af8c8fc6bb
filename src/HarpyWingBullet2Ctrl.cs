/*
 * A pooled bullet that Init resets to half scale, after which it grows by 2 scale units per second
 * until it is disposed. Shields, walls, hit point callbacks and stones whose CheckBulletDispose
 * returns true all dispose it.
 */
using System.Collections;
using UnityEngine;
public class HarpyWingBullet2Ctrl : MonsterBulletBaseCtrl
{
    private Coroutine procBig;
    public override void ActionBeforeDispose()
    {
        // Big never ends by itself, so it is stopped here before the object is freed.
        if (procBig != null)
            StopCoroutine(procBig);

        Pool.Free(this.gameObject);
    }
    public void Init()
    {
        transform.localScale = new Vector3(0.5f, 0.5f, 1);
        procBig = StartCoroutine(Big());
    }
    private IEnumerator Big()
    {
        float timer = 0;
        while(true)
        {
            yield return null;
            timer += Time.deltaTime * 2;
            transform.localScale = new Vector3(0.5f+timer, 0.5f + timer, 0);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt,ActionBeforeDispose);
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
