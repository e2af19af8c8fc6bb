/*
 * A pooled spinning blade that, once Init gives it a target, flies a Bezier path out past two
 * rotated copies of the target and back to where it started. It frees itself when the path ends.
 * It damages hit points and pokes stones on contact, but nothing it touches stops it.
 */
using System.Collections;
using UnityEngine;
public class GBLBladeBulletCtrl : MonsterBulletBaseCtrl {
    private Coroutine procShock = null;
    Vector3 target = Vector3.zero;
    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
    }
    public void Init(Vector3 _target)
    {
        target = _target;
        procShock = StartCoroutine(Shock());
    }
    private IEnumerator Shock()
    {
        var start = this.transform.position;
        // Both control points rotate target by plus and minus 5 degrees about the world origin,
        // and end equals start, so the path is a closed loop.
        var world1 = Quaternion.Euler(0, 0, 5) * target;
        var world2 = Quaternion.Euler(0, 0, -5) * target;
        var end = transform.position;

        float timer = 0.0f;
        // Duration is the control polygon's length divided by 11. For example, a 22-unit polygon
        // takes 2 seconds.
        float mtimer = (Vector2.Distance(start, world1) +
            Vector2.Distance(world1, world2) + Vector2.Distance(world2, end)) / 11.0f;

        GetComponent<LinearRotatable>().angularVelocity = 360;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;

            var ratio = (timer) / mtimer;

            transform.position = AppData.Bazier_4(ratio, start, world1, world2, end);
        }
        ActionBeforeDispose();
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {

        }
        else if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }
        else if (collision.CompareTag("Stone")) {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
    }

}
