/*
 * Fire orb that spawns its own bullets: Init picks one of two burst coroutines at random, and each
 * burst emits six rings of six bullets from the orb's current position, one ring every 0.25 s,
 * drawn from cpool and given the orb's Owner. When a burst ends, it frees the orb through
 * ActionBeforeDispose, which also stops any burst still running. On contact the orb damages
 * HitPoint colliders unless the collider is a pet shield.
 */
using UnityEngine;
using System.Collections;

public class BalrogFBulletCtrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose() {
        if (procP != null) {
            StopCoroutine(procP);
        }
        Pool.Free(gameObject);
    }

    /// <summary>
    /// Handle of the burst started by Init, kept so ActionBeforeDispose can stop it if the orb is
    /// disposed before the burst ends.
    /// </summary>
    Coroutine procP;
    /// <summary>
    /// Pool the child bullets come from. It must be set before Init, and each child gets it as its
    /// own Pool.
    /// </summary>
    public ObjectPool cpool;
    public void Init() {
        // Random.Range with int bounds excludes the upper bound, so rand is 0 or 1 with even odds.
        int rand = Random.Range(0, 2);
        if (rand == 0) {
            procP = StartCoroutine(P1());
        }
        else {
            procP = StartCoroutine(P2());
        }
    }

    IEnumerator P1() {
        float slice = 60f;
        for (int j = 0; j < 6; ++j) {
            for (int i = 0; i < 6; ++i) {
                float deg = slice * i;
                Vector2 dir = (Quaternion.Euler(0, 0, deg) * Vector3.right);
                GameObject g = cpool.Alloc();
                if (g) {
                    g.GetComponent<BulletCtrl>().Pool = cpool;
                    g.GetComponent<BulletCtrl>().Owner = Owner;
                    g.transform.position = transform.position;
                    g.transform.rotation = Quaternion.Euler(0, 0, deg);
                    g.GetComponent<LinearMovable>().velocity = dir * 3.5f;
                }
            }
            yield return new WaitForSeconds(0.25f);
        }
        Del();
    }
      
    IEnumerator P2() {
        float slice = 60f;
        float sdeg = 0;
        for (int j = 0; j < 6; ++j) {
            for (int i = 0; i < 6; ++i) {
                // Each ring is turned 10° more than the last, so the six rings start at 0°, 10°,
                // ..., 50° and form a spiral instead of stacking as in P1.
                float deg = sdeg + slice * i;
                Vector2 dir = (Quaternion.Euler(0, 0, deg) * Vector3.right);           
                GameObject g = cpool.Alloc();
                if (g) {
                    g.GetComponent<BulletCtrl>().Pool = cpool;
                    g.GetComponent<BulletCtrl>().Owner = Owner;
                    g.transform.position = transform.position;
                    g.transform.rotation = Quaternion.Euler(0, 0, deg);
                    g.GetComponent<LinearMovable>().velocity = dir * 3.5f;
                }
            }
            yield return new WaitForSeconds(0.25f);
            sdeg += 10f;
        }
        Del();
    }
      
    void Del () {
        ActionBeforeDispose();
    }

    void OnTriggerEnter2D (Collider2D collision) {
        // 펫 방어막에 먼저 충돌하면 대미지 없음.
        if (!collision.CompareTag("PetsShield")) {
            if (collision.CompareTag("HitPoint")) {
                // Damage uses the Owner's MonsterBase attack value, so Owner must still carry a
                // MonsterBase when the hit happens.
                collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
            }
        }
    }

}
