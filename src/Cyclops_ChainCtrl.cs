/*
 * Damages HitPoint targets on contact using the owner's attack value and ignores pet shields.
 * Owner must carry a MonsterBase.
 */
using UnityEngine;

public class Cyclops_ChainCtrl : MonsterBulletBaseCtrl {
	public override void ActionBeforeDispose() {
	}

	void OnTriggerEnter2D(Collider2D collision) {
		if (collision.CompareTag("PetsShield")) {
			return;
		}

		if (collision.CompareTag("HitPoint")) {
			collision.GetComponent<HitPoint>().ProcessHit(
				Owner, Owner.GetComponent<MonsterBase>().info.fAtt, null);
		}
	}
}
