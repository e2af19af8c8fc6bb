/*
 * Runs a laser beam. Init disables the collider and restarts the Rasor coroutine, which first
 * plays a wind-up. After that, every frame it enables the collider and stretches the beam and head
 * to the nearest wall, stone or player along the head's right direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cyclops_RasorCtrl : MonoBehaviour {
	public GameObject head;
	public GameObject rasor;
	public float pardist;

	Coroutine procRasor;
	Vector2 vDir = Vector2.right;

	public void Init() {
		GetComponent<BoxCollider2D>().enabled = false;
		if (procRasor != null) {
			StopCoroutine(procRasor);
		}
		procRasor = StartCoroutine(Rasor());
	}
	IEnumerator Rasor() {
		if (GetComponent<Animator>() != null) {
			// The starting length assumes 20 units, so with pardist 5 the x scale is 4.
			float r = 20 / pardist;
			Vector3 scale1 = rasor.transform.localScale;
			Vector3 scale2 = head.transform.localScale;
			scale1.x = r;
			scale2.x = r;
			rasor.transform.localScale = scale1;
			head.transform.localScale = scale2;

			GetComponent<Animator>().SetBool("att", true);

			yield return new WaitForSeconds(1);

			GetComponent<Animator>().SetBool("att", false);
			transform.Find("spr").gameObject.SetActive(false);
			transform.Find("spr (1)").gameObject.SetActive(true);
		}
		else {
			SpriteRenderer spr = gameObject.GetComponentInChildren<SpriteRenderer>();
			float timer = 0;
			float mtimer = 1;

			float deg = 0;
			while (timer < mtimer) {
				yield return null;
				timer += Time.deltaTime;

				// Over one second deg reaches 720, so the absolute sine fades the sprite in and
				// out four times.
				deg += Time.deltaTime * 360 * 2;
				spr.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
			}

			spr.color = Color.white;
		}

		while(true) {
			GetComponent<BoxCollider2D>().enabled = true;
			vDir = head.transform.right;

			var hits = Physics2D.RaycastAll(head.transform.position, vDir, 100);

			// RaycastAll returns hits sorted by distance, so Find picks the closest matching
			// collider. If none match, hit2 is false and the scale stays as it was.
			RaycastHit2D hit2 = new List<RaycastHit2D>(hits).Find((col) => {
				return (col.collider.CompareTag("Wall")
					|| col.collider.CompareTag("Stone")
					|| col.collider.CompareTag("Player"));
			});
			if(hit2) {
				float r = hit2.distance / pardist;
				Vector3 scale1 = rasor.transform.localScale;
				Vector3 scale2 = head.transform.localScale;
				scale1.x = r;
				scale2.x = r;
				rasor.transform.localScale = scale1;
				head.transform.localScale = scale2;
			}
			yield return null;
		}
	}
}
