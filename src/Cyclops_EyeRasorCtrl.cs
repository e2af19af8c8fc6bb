/*
 * Takes one HP from a touching player and plays the player's hit animation. Walls and stones pass
 * the check but cause nothing, and pet shields are ignored.
 */
using UnityEngine;

public class Cyclops_EyeRasorCtrl : MonoBehaviour {
	void OnTriggerEnter2D(Collider2D collision) {
		if (collision.CompareTag("PetsShield")) {
			return;
		}
		if (collision.CompareTag("Player") || collision.CompareTag("Wall") || collision.CompareTag("Stone")) {
			GameObject target = collision.gameObject;

			if (collision.CompareTag("Player")) {
				PlayerCtrl.PlayerInfo info = target.GetComponent<PlayerCtrl>().info;
				info.fHP -= 1;
				target.GetComponent<PlayerCtrl>().HitAnim();
			}
		}
	}
}
