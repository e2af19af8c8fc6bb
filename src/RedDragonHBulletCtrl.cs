/*
 * A pooled homing bullet whose Init restarts Tracking. For 8 seconds, Tracking re-aims at Target
 * each frame by blending the fixed start direction with the direction to Target, using a ratio
 * picked once per launch. The bullet therefore turns only partly toward its target, and after 8
 * seconds it keeps its last velocity. Contacts free it to the pool like the other bullets.
 */
using System.Collections;
using UnityEngine;
public class RedDragonHBulletCtrl : MonsterBulletBaseCtrl
{
    public GameObject Target;
    public Vector2 vStartDir;
    private Coroutine procT;
    public void Init()
    {
        if (procT != null)
            StopCoroutine(procT);
        procT = StartCoroutine(Tracking());
    }

    private IEnumerator Tracking()
    {
        float timer = 0;
        float mtimer = 8;
        // For example, ratio 0.5 with start (1,0) and target direction (0,1) gives (0.5,0.5),
        // which is normalized to about (0.71,0.71) before being scaled to 2.69.
        float ratio = Random.Range(0.3f, 0.7f);
        Vector2 vCurrentDir = vStartDir;
        Vector2 vDir = (Target.transform.position - transform.position).normalized;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            vDir = (Target.transform.position - transform.position).normalized;
            vCurrentDir = Vector2.Lerp(vStartDir, vDir, ratio);
            GetComponent<LinearMovable>().velocity = vCurrentDir.normalized * 2.69f;
        }
    }

    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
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
