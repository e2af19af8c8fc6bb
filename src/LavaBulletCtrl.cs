/*
 * A pooled lava patch that frees itself 3 seconds after Init starts its timer. Until then it
 * damages each hit point that enters it and pokes stones, while pet shields have no effect on it.
 */
using System.Collections;
using UnityEngine;
public class LavaBulletCtrl : MonsterBulletBaseCtrl {
    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
    }
    public void Init()
    {
        StartCoroutine(Lava());
    }

    private IEnumerator Lava()
    {
        yield return new WaitForSeconds(3.0f);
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
