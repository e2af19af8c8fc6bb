/*
 * Drives a monster magic bullet that keeps growing after Init until something frees it. It returns
 * to its pool on hitting a shield or a wall, or a stone whose CheckBulletDispose says so. On a
 * player hit point it deals the owner's attack value and hands its own disposal to ProcessHit as a
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedOrcMgcBulletCtrl : MonsterBulletBaseCtrl
{
    Coroutine procBig;

    public override void ActionBeforeDispose()
    {
        // The growth loop never ends on its own, so it is stopped here before the object goes back
        // to Pool.
        if (procBig != null)
            StopCoroutine(procBig);

        Pool.Free(gameObject);
    }

    public void Init()
    {
        transform.localScale = Vector3.one;
        procBig = StartCoroutine(Big());
    }

    IEnumerator Big()
    {
        // The scale restarts at 0.5 on the first frame after Init and grows 2.5 per second, so
        // after one second x and y are 3.0. Z is kept at 0.
        float timer = 0.5f;

        while (true)
        {
            yield return null;
            timer += (Time.deltaTime * 2.5f);
            transform.localScale = new Vector3(timer, timer, 0);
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
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, () => ActionBeforeDispose());
        }
        else if (collision.CompareTag("Stone"))
        {
            var cSC = collision.gameObject.GetComponent<StoneBaseCtrl>();

            // The stone decides whether this bullet is used up, but CheckStateAndAction runs in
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
