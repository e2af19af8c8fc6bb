/*
 * Runs a timed explosion for a pooled monster projectile. Init starts a coroutine that fades the
 * "area" sprite in over 0.75 s, then shows and plays the "Boom_par" particles, hides the area and
 * frees the object back to Pool about 0.6 s later. Any HitPoint entering the trigger is hit with
 * the owner's attack value. ActionBeforeDispose stops the running coroutine before freeing, so
 * that coroutine cannot free the object a second time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonBoomCtrl : MonsterBulletBaseCtrl
{
    private Coroutine procBoom;

    public override void ActionBeforeDispose()
    {
        if (procBoom != null)
        {
            StopCoroutine(procBoom);
        }
        Pool.Free(gameObject);
    }

    public void Init()
    {
        procBoom = StartCoroutine(Boom());
    }

    private IEnumerator Boom()
    {
        GameObject Area = transform.Find("area").gameObject;
        GameObject Boom = transform.Find("Boom_par").gameObject;

        SpriteRenderer sprArea = Area.GetComponent<SpriteRenderer>();
        sprArea.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Boom.SetActive(false);
        float timer = 0.0f;
        float mtimer = 0.75f;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            // Alpha rises linearly, e.g. at timer 0.375 of 0.75 it is 0.5; Color.Lerp clamps t, so
            // the last frame's overshoot stays opaque.
            sprArea.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), Color.white, timer / mtimer);
        }
        Boom.SetActive(true);
        Boom.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(0.1f);
        sprArea.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        yield return new WaitForSeconds(0.4f);
        Boom.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        // Clearing the handle lets a later ActionBeforeDispose skip stopping a finished routine.
        procBoom = null;
        Pool.Free(gameObject);
    }

    private void Del()
    {
        ActionBeforeDispose();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // No dispose callback is passed, so the blast stays active after hitting.
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, null, false);
        }
    }
}
