/*
 * Drives a boss that cycles through homing, a wide wave with aimed follow-up shots, and twin side
 * spirals, drawing bullets from two pools filled in Init. Each attack sets info.nState to
 * Attackable for its one-second wind-up, back to Move when done, then clears procCurrPattern.
 * WaveAndHumming starts Humming and SideAtt starts Spiral as separate coroutines, so those keep
 * firing after the pattern that launched them ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FireSpiritKingCtrl : MonsterBase {
	ObjectPool Bullet2s = new ObjectPool();

	public override void Init() {
		info.fDefaultModeSpeed = 0.65f;
		info.fHP = info.fMaxHP = 60.0f;

		// Pool sizes equal the largest volleys: 48 is WaveAndHumming's 6 × 8 and SideAtt's 4 × 2 ×
		// 6, and 24 is Humming's shot count.
		Bullets.Init(48, MyOriBullets[0]);
		
		Bullet2s.Init(24, MyOriBullets[1]);

		base.Init();

		ComeAnim(StateMachine, CheckMcgState);

		SoundManager.Instance.Play("sfx_boss_middle_10");
	}

	public override void CancelAllState() {
		CancelCurrentState();

		foreach(var eachState in liUsedCoroutines) {
			StopCoroutine(eachState);
		}
		liUsedCoroutines.Clear();
	}

	public override void ActionBeforeDie() {
		Bullets.AllFree();
	}
		
	protected override void MakeMonstersSequence() {
		List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>> li = new List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>>();
		// Homing legs of 1.5 alternate with the two attacks, so the boss moves between each
		// volley.
		li.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterBase.MonsterPattern(TargetHomming), 1.5f));
		li.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterBase.MonsterPattern(WaveAndHumming), 4.5f));
		li.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterBase.MonsterPattern(TargetHomming), 1.5f));
		li.Add(new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterBase.MonsterPattern(SideAtt), 6.5f));
		info.liSeq.Add(li);
	}

	protected override void ApplyData() {
	}

	private IEnumerator CheckMcgState() {
		while(true) {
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

	IEnumerator WaveAndHumming(float _during) {
		info.bHumming = false;
		info.nState = (int)State.Attackable;

		Bullets.AllFree();

		GetComponent<Animator>().SetBool("att", true);
		yield return new WaitForSeconds(1.0f);
		GetComponent<Animator>().SetBool("att", false);

		// The eight bullets per wave sit 15° apart from -52.5° to +52.5°, a 105° fan centred on
		// dir; dir is sampled once, so all six waves share a heading even if info.vDir changes.
		float slice = 15.0f;
		float sdeg = -52.5f;
		Vector2 dir = info.vDir.normalized;

		// Humming fires 24 shots 0.1 s apart, 2.4 s in all, outlasting the 1.5 s of waves, so
		// aimed shots continue after this pattern returns to Move.
		StartCoroutine(Humming());

		for(int i=0; i<6; ++i) {
			for(int j=0; j<8; ++j) {
				float _deg = sdeg + (slice*(float)j);
				Vector2 _vec = Quaternion.Euler(0.0f, 0.0f, _deg) * dir;

				GameObject _obj = Bullets.Alloc();
				if(_obj != null) {
					_obj.GetComponent<BulletCtrl>().Owner = gameObject;
					_obj.GetComponent<BulletCtrl>().Pool = Bullets;
					_obj.transform.position = transform.position;
					_obj.transform.rotation = transform.rotation;
					_obj.GetComponent<LinearMovable>().velocity = _vec * 3.6f;
				}
			}
			yield return new WaitForSeconds(0.25f);
		}

		info.bHumming = true;
		info.nState = (int)State.Move;
		procCurrPattern = null;
	}

	IEnumerator Humming() {
		for(int i=0; i<24; ++i) {
			// The target's position is re-read before each shot, so every bullet aims where the
			// target is at that moment.
			Vector2 _vec = (Target.transform.position - transform.position).normalized;

			GameObject _obj = Bullet2s.Alloc();
			if(_obj != null) {
				_obj.GetComponent<BulletCtrl>().Owner = gameObject;
				_obj.GetComponent<BulletCtrl>().Pool = Bullet2s;
				_obj.transform.position = transform.position;
				_obj.transform.rotation = transform.rotation;
				_obj.GetComponent<LinearMovable>().velocity = _vec * 8.6f;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	IEnumerator SideAtt(float _during) {
		info.nState = (int)State.Attackable;

		GetComponent<Animator>().SetBool("att", true);
		yield return new WaitForSeconds(1.0f);
		GetComponent<Animator>().SetBool("att", false);

		Bullets.AllFree();

		SoundManager.Instance.Play("sfx_boss_08_wave&side_01");

		for(int i=0; i<4; ++i) {
			// Weapon directions are re-read each volley, so the spirals follow the weapons'
			// current rotation; the right side negates its vector to point the mirrored way.
			Vector2 _leftdir = transform.Find("Weapon (1)").right;
			Vector2 _rightdir = -transform.Find("Weapon").right;

			StartCoroutine(Spiral(6, -90.0f, 180.0f, _leftdir, transform.Find("firepos (1)").position));
			StartCoroutine(Spiral(6, 90.0f, 180.0f, _rightdir, transform.Find("firepos").position));
			yield return new WaitForSeconds(0.15f);
		}

		info.nState = (int)State.Move;
		procCurrPattern = null;
	}

	IEnumerator Spiral(int _count, float _startdeg, float _maxdeg, Vector2 _dir, Vector3 _center) {
		// slice is _maxdeg/_count, 180/6 = 30°, and i runs 0–5, so angles reach _startdeg + 150
		// rather than 180: -90…60 on the left, 90…240 on the right, 0.1 s apart.
		float slice = _maxdeg / (float)_count;

		for(int i=0; i<_count; ++i) {
			float _deg = _startdeg + (slice*i);
			Vector2 _vec = Quaternion.Euler(0.0f, 0.0f, _deg) * _dir;

			GameObject _obj = Bullets.Alloc();
			if(_obj) {
				_obj.GetComponent<BulletCtrl>().Owner = gameObject;
				_obj.GetComponent<BulletCtrl>().Pool = Bullets;
				_obj.transform.position = _center;
				_obj.GetComponent<LinearMovable>().velocity = _vec * 5.3f;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
}
