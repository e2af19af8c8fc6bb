/*
 * Animates a pooled eye that fades in over 0.1 s, turns to face a target over 0.5 s, then aims and
 * starts a pooled laser before returning both objects to their pools. Init must run first, because
 * it stores the laser, its pool and the target that Anim reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cyclops_EyeCtrl : MonoBehaviour {
	public ObjectPool pool;

	Vector3 target;
	GameObject rasor;
	ObjectPool rasor_pool;

	public void Init(GameObject _rasor, ObjectPool _rasor_pool, Vector3 _target) {
		rasor = _rasor;
		rasor_pool = _rasor_pool;
		target = _target;

		// The beam sprite starts at zero width and stays that way until the later loop widens it.
		rasor.transform.Find("spr").transform.localScale = new Vector3(0, 1, 1);
		StartCoroutine(Anim());
	}
	IEnumerator Anim() {
		float timer = 0;
		float mtimer = 0.1f;
		SpriteRenderer spr = GetComponentInChildren<SpriteRenderer>();
		while (timer < mtimer) {
			yield return null;
			timer += Time.deltaTime;
			float r = 1 * (timer / mtimer);
			spr.color = new Color(1, 1, 1, r);
		}
		spr.color = Color.white;

		Vector2 dir = (target - transform.position).normalized;
		// Vector2.Angle returns an unsigned angle from 0 to 180, so downward directions are
		// mirrored. For dir (0,-1) the angle is 90 and deg becomes 270.
		float deg = dir.y < 0 ?
			360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);

		Quaternion start = transform.rotation;
		Quaternion end = Quaternion.Euler(0, 0, deg);

		SoundManager.Instance.Play("sfx_mon_laser_01");

		timer = 0; mtimer = 0.5f;
		while (timer < mtimer) {
			yield return null;
			timer += Time.deltaTime;
			transform.rotation = Quaternion.Slerp(start, end, timer / mtimer);
		}
		transform.rotation = end;

		Quaternion rot = Quaternion.Euler(0, 0, deg);
		rasor.transform.rotation = rot;
		rasor.GetComponent<Cyclops_RasorCtrl>().Init();

		yield return new WaitForSeconds(0.5f);

		GameObject rasor_spr = rasor.transform.Find("spr").gameObject;
		GameObject rasor_spr_2 = rasor.transform.Find("spr (1)").gameObject;

		timer = 0; mtimer = 1.5f;
		float lx = 0;
		// The laser is moved onto the eye only after its 0.5 s start delay.
		rasor.transform.position = transform.position;
		float maxdist = Vector2.Distance(target, transform.position);
		while (timer < mtimer) {
			yield return null;
			timer += Time.deltaTime;

			lx += Time.deltaTime * (maxdist / mtimer);
			rasor_spr.transform.localScale = new Vector3(4, 1, 1);
			rasor_spr_2.transform.localScale = new Vector3(4, 1, 1);
		}

		yield return new WaitForSeconds(0.5f);
		rasor_pool.Free(rasor);
		pool.Free(gameObject);
	}
}
