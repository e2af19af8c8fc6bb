/*
 * Moves a monster bullet out toward a target and back to where it started, spinning as it goes,
 * and frees it at the end of the path. Shields are ignored. Hit points take the owner's attack
 * value and stones are triggered, but neither stops the bullet, so it passes through them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedOrcWrrBulletCtrl : MonsterBulletBaseCtrl
{
    Coroutine procShock;
    Vector3 target = Vector3.zero;

    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    public void Init(Vector3 _target)
    {
        target = _target;
        procShock = StartCoroutine(Shock());
    }

    IEnumerator Shock()
    {
        var vecA = transform.position;
        // B and C are the target rotated by +5 and -5 degrees around the start point. With D equal
        // to the start, the curve goes out past the target and loops back.
        var vecB = vecA + Quaternion.Euler(0, 0, 5) * (target - vecA);
        var vecC = vecA + Quaternion.Euler(0, 0, -5) * (target - vecA);
        var vecD = transform.position;

        Vector2 vec2 = (vecB - vecA).normalized;
        Vector2 vec3 = (vecC - vecB).normalized;
        Vector2 vec4 = (vecD - vecC).normalized;

        float angleA;
        float angleB;
        float angleC;

        if (vec2.y < 0f)
            angleA = 360f - Vector2.Angle(Vector2.right, vec2);
        else
            angleA = Vector2.Angle(Vector2.right, vec2);

        if (vec3.y < 0f)
            angleB = 360f - Vector2.Angle(Vector2.right, vec3);
        else
            angleB = Vector2.Angle(Vector2.right, vec3);

        if (vec4.y < 0f)
            angleC = 360f - Vector2.Angle(Vector2.right, vec4);
        else
            angleC = Vector2.Angle(Vector2.right, vec4);

        float timer = 0f;
        // The duration is the control polyline's length at 7.5 units per second. For a target 10
        // units away, 10 + about 1.74 + 10 gives roughly 21.74, which takes about 2.9 s.
        float mtimer = (Vector2.Distance(vecA, vecB) + Vector2.Distance(vecB, vecC) + Vector2.Distance(vecC, vecD)) / 7.5f;

        GetComponent<LinearRotatable>().angularVelocity = 360f;

        while (timer < mtimer)
        {
            yield return null;

            timer += Time.deltaTime;
            // timer / mtimer runs from 0 to 1 as the curve parameter passed to AppData.Bazier_4
            // with the four control points.
            transform.position = AppData.Bazier_4(timer / mtimer, vecA, vecB, vecC, vecD);
        }
        ActionBeforeDispose();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            return;
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }
        else if (collision.CompareTag("Stone"))
        {
            var cSC = collision.gameObject.GetComponent<StoneBaseCtrl>();
            cSC.CheckStateAndAction();
        }
    }
}
