/*
 * A bullet that deactivates its GameObject instead of using a pool. This happens on a pet shield
 * or wall, after a hit point's ProcessHit calls back, or when a stone's CheckBulletDispose returns
 * true. The stone's CheckStateAndAction always follows.
 */
using UnityEngine;
public class HarpyWingBulletCtrl : MonsterBulletBaseCtrl {
    public override void ActionBeforeDispose()
    {
        gameObject.SetActive(false);
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("PetsShield")) {
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("HitPoint")) {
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
