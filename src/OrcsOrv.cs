/*
 * A pooled bullet with no pet-shield case, so a shield contact leaves it untouched. It is freed on
 * walls, after ProcessHit calls back on a hit point, or when a stone's CheckBulletDispose returns
 * true.
 */
using UnityEngine;
public class OrcsOrv : MonsterBulletBaseCtrl {
    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("HitPoint")) {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt,ActionBeforeDispose);
        }
        else if (collision.CompareTag("Stone")) {
            var stoneCtrl = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (stoneCtrl.CheckBulletDispose())
                ActionBeforeDispose();
            stoneCtrl.CheckStateAndAction();
        }
        else if (collision.CompareTag("Wall")) {
            ActionBeforeDispose();
        }
    }

}
