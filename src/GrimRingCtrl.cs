/*
 * Grows a ring from zero to 9 times scale over 2 seconds (4.5 after one second), then returns it
 * to its pool. Touching a HitPoint deals the owner's attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrimRingCtrl : MonsterBulletBaseCtrl
{
    Coroutine procChaser;

    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init()
    {
        // Stopping a running Scaler first means only one coroutine drives a reused ring's scale.
        if(procChaser != null)
        {
            StopCoroutine(procChaser);
        }
        procChaser = StartCoroutine(Scaler());
    }

    IEnumerator Scaler()
    {
        float fTimer = 0f;
        float fScalerTime = 2f;
        while (fTimer < fScalerTime)
        {
            yield return null;
            fTimer += Time.deltaTime;

            float scale = 9f * (fTimer / fScalerTime);
            transform.localScale = new Vector3(scale, scale, 1f);
        }
        procChaser = null;
        ActionBeforeDispose();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.CompareTag("PetsShield") && collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }
    }
}
