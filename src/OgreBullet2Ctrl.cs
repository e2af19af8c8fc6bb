/*
 * A pooled bullet that takes over its own movement after Init. It reads the velocity the shooter
 * set on LinearMovable, zeroes it, and then moves along a sine wave around a straight line from
 * Owner's position at that moment. Contacts dispose it like the other bullets, and disposal first
 * stops the endless movement coroutine.
 */
using UnityEngine;
using System.Collections;
public class OgreBullet2Ctrl : MonsterBulletBaseCtrl {
    private Coroutine procMove = null;
    public override void ActionBeforeDispose()
    {
        if (procMove != null)
            StopCoroutine(procMove);
        Pool.Free(this.gameObject);
    }

    public void Init()
    {
        procMove = StartCoroutine(Move());
    }

    private IEnumerator Move()
    {
        var vDir = GetComponent<LinearMovable>().velocity;
        vDir = vDir.normalized;
        var p = Owner.transform.position;
        var speed = GetComponent<LinearMovable>().velocity.magnitude;
        var timer = 0.0f;

        // Gets the launch direction as a 0 to 360 degree angle, then converts it to radians for
        // the rotation below.
        float fAngle
= (vDir.y < 0)
? 360 - Vector2.Angle(Vector2.right, vDir)
: Vector2.Angle(Vector2.right, vDir);
        fAngle *= Mathf.Deg2Rad;
        var sin = Mathf.Sin(fAngle);
        var cos = Mathf.Cos(fAngle);

        GetComponent<LinearMovable>().velocity = Vector2.zero;
        while(true)
        {
            yield return null;
            // timer is the distance travelled along the line, scaled by the original velocity
            // magnitude.
            timer += Time.deltaTime * speed;

            // The wave has amplitude 1.5 and repeats every 3.6 units of travel. For example, at
            // timer 0.9 the sine argument is 90 degrees and the offset is 1.5.
            var ty = 1.5f * Mathf.Sin( timer * Mathf.Deg2Rad * 100);
            // Rotates the point (timer, ty) by the launch angle, so the wave runs along the launch
            // direction.
            var tx = cos * timer - sin * ty;
            var putY = sin * timer + cos * ty;
           
            transform.position = p + new Vector3(tx, putY, 0);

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
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, ActionBeforeDispose);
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
