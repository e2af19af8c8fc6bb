/*
 * Drives a monster that walks along its current direction and fires fanned bullet volleys from a
 * pooled set. Init fills the bullet pool, runs base setup, then hands CheckCrapState to ComeAnim.
 * MakeMonstersSequence queues TargetHomming and then Fire, each paired with 2.5. Both pattern
 * coroutines set procCurrPattern to null when they end, and only then does CheckCrapState update
 * the att2 animator flag again.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CrapmanCtrl : MonsterBase {
	public override void Init() {
		info.fDefaultModeSpeed = 0.6f;
		info.fHP = info.fMaxHP = 20;

		// The pool is seeded from the first original bullet, and a full Fire volley draws 12
		// bullets from it.
		StartCoroutine(Bullets.InitAsync(12, 12, MyOriBullets[0]));

		base.Init();
		ComeAnim(StateMachine, CheckCrapState);
	}
	public override void CancelAllState() {
		CancelCurrentState();
		foreach(var proc in liUsedCoroutines) {
			StopCoroutine(proc);
		}
		liUsedCoroutines.Clear();
	}

	protected override void MakeMonstersSequence() {
		List<KeyValuePair<MonsterPattern, ObscuredFloat>> pattern1 = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

		pattern1.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
		pattern1.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
		info.liSeq.Add(pattern1);
	}
	protected override void ApplyData() {
		// do nothing
	}
	IEnumerator CheckCrapState() {
		while(true) {
			// With no Target, bDetected keeps its last value, so the state below repeats the
			// previous decision.
			if(Target != null) {
				float d = Vector2.Distance(Target.transform.position, transform.position);
				info.bDetected = (d <= info.fDetectRange);
			}

			if (info.bDetected) {
				info.nState = (int)eMONSTER_STATE.ATTACK;
			}
			else {
				info.nState = (int)eMONSTER_STATE.NORMAL;
			}

			if (procCurrPattern == null) {
				GetComponent<Animator>().SetBool("att2", info.bDetected);
			}

			yield return null;
		}
	}
	IEnumerator TargetHomming(float _during) {
		float timer = 0;

		info.nState = (int)eMONSTER_STATE.NORMAL;

		while (timer < _during) {
			// info.vDir is never changed in this loop, so the monster moves in a straight line for
			// the whole duration.
			transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
			timer += Time.deltaTime;
			yield return null;
		}
		procCurrPattern = null;
		yield break;
	}

	IEnumerator Fire(float _during) {

		// The coroutine yields one frame before it ends, so a skipped attack still lasts a frame
		// before procCurrPattern is cleared.
		if(!IsAttackableState()) {
			yield return null;
			procCurrPattern = null;
			yield break;
		}

		info.nState = (int)eMONSTER_STATE.ATTACK;

		GetComponent<Animator>().SetBool("att", true);
		yield return new WaitForSeconds(1);

		float slice = 15f;
		// With a slice of 15, the angles from vDir are -60, -45, -30 and -15 degrees. The outer
		// loop repeats that fan three times, and each bullet takes one frame.
		float sdeg = -slice * 4;

		SoundManager.Instance.Play("sfx_mon_attack_one_02");
		for(int a=0; a<3; a++) {
			for(int n = 0; n < 4; n++) {
				GameObject bullet = Bullets.Alloc();
				float deg = sdeg + slice * n;

				if (bullet) {
					bullet.GetComponent<BulletCtrl>().Pool = Bullets;
					bullet.GetComponent<BulletCtrl>().Owner = gameObject;
					bullet.transform.position = transform.Find("Weapon").position;
					bullet.transform.rotation = transform.rotation;
					bullet.GetComponent<LinearMovable>().velocity =
						(Vector2)(Quaternion.Euler(0, 0, deg) * (Vector3)info.vDir * 5.04f);
				}
				
				yield return null;
			}
		}

		info.nState = (int)eMONSTER_STATE.IDLE;

		GetComponent<Animator>().SetBool("att", false);
		procCurrPattern = null;
		yield break;
	}
}
