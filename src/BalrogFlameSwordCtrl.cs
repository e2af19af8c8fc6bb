/*
 * Trigger for the boss's orbiting sword: it damages HitPoint colliders with the owner's attack
 * value, skips pet shields, and has nothing to clean up before disposal.
 */
using UnityEngine;

public class BalrogFlameSwordCtrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose() {
    }

    void OnTriggerEnter2D(Collider2D collision) {
        // 펫 방어막에 먼저 충돌하면 대미지 없음.
        if (!collision.CompareTag("PetsShield")) {
            if (collision.CompareTag("HitPoint")) {
                collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
            }
        }
    }
}
