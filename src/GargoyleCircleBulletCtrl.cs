/*
 * A bullet that is re-aimed randomly at 7.68 on touching a wall, stone or, via ProcessHit's
 * callback, a HitPoint; the first such contact starts a 3 s Life timer, later ones only re-aim,
 * and disposal resets procLife so a reused bullet can start a new timer.
 */
using System.Collections;
using UnityEngine;

public class GargoyleCircleBulletCtrl : MonsterBulletBaseCtrl {
	Coroutine procLife = null;

	public override void ActionBeforeDispose() {
		procLife = null;

		Pool.Free(gameObject);
	}

	IEnumerator Life() {
		yield return new WaitForSeconds(3.0f);
		ActionBeforeDispose();
	}

	void OnTriggerEnter2D(Collider2D collision) {
		// Shield contacts match this empty branch and change nothing.
		if(collision.CompareTag("PetsShield"))
			;
		else if(collision.CompareTag("HitPoint")) {
			collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt, () => {
				if(procLife == null) {
					procLife = StartCoroutine(Life());
				}
				GetComponent<LinearMovable>().velocity = Quaternion.Euler(0.0f, 0.0f, Random.Range(0.0f, 360.0f)) * Vector2.right * 7.68f;
			});
		}
		else if(collision.CompareTag("Wall")
			|| collision.CompareTag("Stone")) {
			if(procLife == null) {
				procLife = StartCoroutine(Life());
			}
			GetComponent<LinearMovable>().velocity = Quaternion.Euler(0.0f, 0.0f, Random.Range(0.0f, 360.0f)) * Vector2.right * 7.68f;
		}
	}
}
