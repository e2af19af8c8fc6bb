/*
 * A bullet that deactivates its GameObject rather than freeing it to a pool. This happens on a pet
 * shield or wall, on a hit point once ProcessHit calls back, or on a stone whose
 * CheckBulletDispose returns true. The stone's CheckStateAndAction always runs afterward.
 */
using UnityEngine;
public class FireBearCrowCtrl : MonsterBulletBaseCtrl {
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
