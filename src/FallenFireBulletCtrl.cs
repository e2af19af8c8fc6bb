/*
 * A pooled fire effect that, once Init starts it, copies its Owner's position and rotation every
 * frame for 3 seconds and then frees itself. While active it damages any hit point both on entry
 * and on every frame the contact stays, and it pokes stones on entry. Pet shields do not stop it.
 */
using System.Collections;
using UnityEngine;

public class FallenFireBulletCtrl : MonsterBulletBaseCtrl
{
    private Coroutine procFire = null;

    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
    }

    public void Init()
    {
        procFire = StartCoroutine(Fire());
    }

    private IEnumerator Fire()
    {
        float timer = 0;
        float mtimer = 3;
        while(timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            // Owner is read on every frame, so it must stay assigned for the whole 3 seconds.
            transform.position = Owner.transform.position;
            transform.rotation = Owner.transform.rotation;
        }
        ActionBeforeDispose();
        procFire = null;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {

        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }
        else if (collision.CompareTag("Stone"))
        {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {

        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }
    }
}
