/*
 * Drives a small enemy that alternates homing movement with a fan-shaped bullet volley, while
 * CheckMcgState, handed to ComeAnim, may interrupt it on any frame. Patterns share procCurrPattern
 * and info.nState: each pattern clears procCurrPattern when it ends, and the watcher stops
 * whatever is stored there before starting Fire or RunAway. BanHo runs as its own coroutine, so
 * stopping Fire does not stop bullets it already launched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FireSpiritCtrl : MonsterBase {
	public override void Init() {
		info.fDefaultModeSpeed = 0.65f;
		info.fHP = info.fMaxHP = 60.0f;

		StartCoroutine(Bullets.InitAsync(12, 12, MyOriBullets[0]));

		base.Init();

		ComeAnim(StateMachine, CheckMcgState);
	}

	public override void CancelAllState() {
		CancelCurrentState();

		foreach(var eachState in liUsedCoroutines) {
			StopCoroutine(eachState);
		}
		liUsedCoroutines.Clear();
	}

	protected override void MakeMonstersSequence() {
		List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>> li = new List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>>();
		li.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterBase.MonsterPattern(TargetHomming), 2.5f));
		li.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterBase.MonsterPattern(Fire), 2.5f));
		info.liSeq.Add(li);
	}

	protected override void ApplyData() {
	}

	/// <summary>
	/// Runs every frame; while detected and not already running away or attacking, it stops the
	/// current pattern and picks fire or run-away at random, each gated so a pattern is not
	/// restarted over itself.
	/// </summary>
	private IEnumerator CheckMcgState() {
		while(true) {
			if(info.bDetected && !info.bRunAway && info.nState != (int)State.Attackable) {
				if(procCurrPattern != null) {
					StopCoroutine(procCurrPattern);
					procCurrPattern = null;
				}

				// Integer Random.Range excludes the upper bound, so 0 and 1 are equally likely; a
				// roll of 0 while info.nState is not Move leaves no pattern running after the stop
				// above, until a later frame rolls again.
				switch(Random.Range(0, 2)) {
				case 0:
					if(info.nState == (int)State.Move)
						procCurrPattern = StartCoroutine(Fire(2.5f));
					break;
				case 1:
					if(!info.bRunAway)
						procCurrPattern = StartCoroutine(RunAway(1.5f));
					break;
				}
			}
			yield return null;
		}
	}

	//유도
	IEnumerator TargetHomming(float _during) {
		float _timer = 0.0f;
		info.nState = (int)State.Move;

		while(_timer < _during) {
			transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
			_timer += Time.deltaTime;
			yield return null;
		}
		procCurrPattern = null;
	}

	//회피
	IEnumerator RunAway(float _during) {
		if(info.bDetected) {
			float _timer = 0.0f;
			info.bRunAway = true;
			info.nState = (int)State.Move;

			while(_timer < _during) {
				transform.position += (Vector3)(-info.vDir * (float)info.fRunSpeed * Time.deltaTime);
				_timer += Time.deltaTime;
				yield return null;
			}
		}

		info.bRunAway = false;
		procCurrPattern = null;
	}

	//발사
	IEnumerator Fire(float _during) {
		if(!IsAttackableState())
			yield return null;
		else {
			info.nState = (int)State.Attackable;

			GetComponent<Animator>().SetBool("att", true);

			yield return new WaitForSeconds(1.0f);

			info.nState = (int)State.Idle;
			GetComponent<Animator>().SetBool("att", false);

			Bullets.AllFree();

			SoundManager.Instance.Play("sfx_mon_attack_one_01");

			for(int i=0; i<1; ++i) {
				// Vector2.Angle is unsigned (0–180), so headings below the x-axis become 360 minus
				// it to give a full 0–360 heading; e.g. vDir (0,-1) gives 90, becomes 270, and the
				// i=0 offset of -15 yields 255, the only offset since the loop runs once.
				float _deg = (info.vDir.y < 0 ? 360.0f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir)) + (-15.0f+(15.0f*(float)i));
				StartCoroutine(BanHo(6, _deg, transform.position));
				yield return new WaitForSeconds(1.0f);
			}
		}
		procCurrPattern = null;
	}

	/// <summary>
	/// Fires _count mirrored pairs: the upper arm starts 20° above _create_deg and the lower 20°
	/// below, each step adding 7.5° plus 1.5° from the timers, 9° per pair; with 6 and 255 the arms
	/// cover 275, 284 … 320 and 235, 226 … 190.
	/// </summary>
	IEnumerator BanHo(int _count, float _create_deg, Vector3 _center) {
		float _timer = 0.0f;
		float _timer2 = 0.0f;
		float _up = _create_deg + 20.0f;
		float _dw = _create_deg - 20.0f;
		List<GameObject> liWho = new List<GameObject>();
		for(int i=0; i<_count; ++i) {
			float _add = _up + _timer + (7.5f*(float)i);
			Vector2 _upvec = Quaternion.Euler(0.0f, 0.0f, _add) * Vector2.right;
			float _add2 = _dw + _timer2 - (7.5f*(float)i);
			Vector2 _dwvec = Quaternion.Euler(0.0f, 0.0f, _add2) * Vector2.right;

			GameObject _obj = Bullets.Alloc();
			if(_obj) {
				_obj.GetComponent<BulletCtrl>().Owner = gameObject;
				_obj.GetComponent<BulletCtrl>().Pool = Bullets;
				_obj.transform.position = _center;
				_obj.GetComponent<LinearMovable>().velocity = _upvec * 7.04f;
				liWho.Add(_obj);
			}
			GameObject _obj2 = Bullets.Alloc();
			if(_obj2) {
				_obj2.GetComponent<BulletCtrl>().Owner = gameObject;
				_obj2.GetComponent<BulletCtrl>().Pool = Bullets;
				_obj2.transform.position = _center;
				_obj2.GetComponent<LinearMovable>().velocity = _dwvec * 7.04f;
				liWho.Add(_obj2);
			}
			_timer += 1.5f;
			_timer2 -= 1.5f;
		}
		// Bullets fly out at 7.04 for 0.25 s, halt for 0.2 s, then all leave at 5.04 along
		// info.vDir as read at that moment, not the heading used at launch.
		yield return new WaitForSeconds(0.25f);

		for(int i=0; i<liWho.Count; ++i) {
			liWho[i].GetComponent<LinearMovable>().velocity = Vector2.zero;
		}
		yield return new WaitForSeconds(0.2f);

		Vector2 _norm = info.vDir.normalized;
		for(int i=0; i<liWho.Count; ++i) {
			liWho[i].GetComponent<LinearMovable>().velocity = _norm * 5.04f;
		}
	}
}
