/*
 * Mid-boss whose single sequence alternates homing toward its target with two bullet patterns: a
 * burst from the whole Bullets pool that fans into rotating rings, and a shower of four-bullet
 * bars. Init sizes both pools before base.Init and starts the state machine with an idle state
 * loop. Each pattern sets nState and animator flags and clears procCurrPattern at its end so the
 * next step can start.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 몬스터 : 늑대인간
/// </summary>
public class LycanthropeCtrl : MonsterBase
{
	#region 변수 선언
	private ObjectPool Bullet2s = new ObjectPool();
	#endregion

	#region 초기화
	/** @brief 초기화 */
	public override void Init()
	{
		info.fDefaultModeSpeed = 0.85f;
		info.fHP = info.fMaxHP = 60.0f;
		Bullets.Init(36, MyOriBullets[0], null);
		// 64 matches 16 volleys of 4 bars in ProcShowerElem; 36 matches three rings of 12 in Fire.
		Bullet2s.Init(64, MyOriBullets[1], null);
		base.Init();

		ComeAnim(new Func<IEnumerator>(StateMachine), new Func<IEnumerator>(CheckArcState));

		SoundManager.Instance.Play("sfx_boss_middle_08");
	}

	/**
	* @brief 몬스터 전부 스탑시키는 함수
	* @detail 맵 이동 시 몬스터가 계속 움직이는 이슈로 인해 작성
	*  		  - 참조 사항 : ActionBeforeDie
	*/
	public override void CancelAllState()
	{
		CancelCurrentState();
		foreach (Coroutine elem in liUsedCoroutines)
		{
			StopCoroutine(elem);
		}
		liUsedCoroutines.Clear();
	}
	#endregion

	#region 패턴

	#region Sequence 채우기
	protected override void MakeMonstersSequence()
	{
		List<KeyValuePair<MonsterPattern, ObscuredFloat>> liKeyMonster = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
		// Fire and Shower do not use their 4.5 argument; their length comes from their own waits,
		// about 1.76 s and 2.15 s.
		liKeyMonster.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 1.5f));
		liKeyMonster.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 4.5f));
		liKeyMonster.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 1.5f));
		liKeyMonster.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Shower), 4.5f));
		info.liSeq.Add(liKeyMonster);
	}
	/** @brief 객체 데이터 적용 */
	protected override void ApplyData()
	{
	}
	#endregion

	IEnumerator CheckArcState()
	{
		while (true)
		{
			yield return null;
		}
	}
	/**
	* @brief 패턴 처리 함수 (TargetHomming)
	* @detail 순서  1. 목표 대상 향해 이동 (지정한 시간동안)
	*/
	private IEnumerator TargetHomming(float _during)
	{
		// Clearing both attack flags here ends any attack animation left on from the previous
		// pattern.
		GetComponent<Animator>().SetBool("att", false);
		GetComponent<Animator>().SetBool("att2", false);
		float timer = 0; info.nState = 1;
		// Time.deltaTime is summed per frame, so the step lasts at least _during seconds and moves
		// about fRunSpeed times that along vDir.
		while (timer < _during)
		{
			transform.position = transform.position + ((Vector3)info.vDir * info.fRunSpeed * Time.deltaTime);
			timer += Time.deltaTime;
			yield return null;
		}
		procCurrPattern = null;
	}
	/**
	* @brief 패턴 처리 함수 (RunAway : 적대감이 있을 때만, 뒤로 도망가기)
	* @detail 순서  1. 도망 모드 설정 시작
	*			 	2. 목표 대상 등지오
	* 			    3. 도망 모드 설정 끝
	*/
	private IEnumerator RunAway(float _during)
	{
		if (info.bDetected)
		{
			float timer = 0;
			info.bRunAway = true;
			info.nState = 1;
			while (timer < _during)
			{
				transform.position = transform.position + (-(Vector3)info.vDir * info.fRunSpeed * Time.deltaTime);
				timer += Time.deltaTime;
				yield return null;
			}
		}
		// Cleared on both paths; without detection, the step ends at once.
		info.bRunAway = false;
		procCurrPattern = null;
	}
	/**
	* @brief 패턴 처리 함수 (Fire)
	* @detail 순서  1. 1초 후 목표 대상 방향으로 전체 발사체 발사
	* 		 2. 3회에 걸쳐 30도 간격으로 12발씩 방향 전환 (회차마다 10.5도씩 회전, 총 36발)
	*/
	private IEnumerator Fire(float _during)
	{
		Bullets.AllFree();
		info.nState = 2;
		GetComponent<Animator>().SetBool("att", true);
		yield return new WaitForSeconds(1.0f);
		GetComponent<Animator>().SetBool("att", false);
		Vector2 dir = info.vDir;
		// All bullets start stacked at the monster and move along vDir; 0.01 s later, the loop
		// below re-aims them by index.
		for (int i = 0; i < Bullets.Count; ++i)
		{
			GameObject elem = Bullets.Alloc();
			if (elem)
			{
				elem.GetComponent<BulletCtrl>().Pool = Bullets;
				elem.GetComponent<BulletCtrl>().Owner = gameObject;
				elem.transform.position = transform.position;
				elem.transform.rotation = transform.rotation;
				elem.GetComponent<LinearMovable>().velocity = (dir * 5.04f);
			}
		}
		yield return new WaitForSeconds(0.01f);
		Vector3 pos = Bullets.Get(0).transform.position;
		float slice = 30;
		float sdeg = 0;
		int idx = 0;
		for (int i = 0; i < 3; ++i)
		{
			for (int j = 0; j < 12; ++j)
			{
				// Ring i aims bullet j at 10.5*i + 30*j degrees, so the third ring's fourth bullet
				// goes to 21 + 90 = 111 degrees; idx advances only when a bullet is found.
				float fdeg = sdeg + (slice * j);
				Vector2 dir2 = (Quaternion.Euler(0, 0, fdeg) * Vector2.right);
				GameObject elem = Bullets.Get(idx);
				if (elem)
				{
					elem.GetComponent<LinearMovable>().velocity = (dir2 * 5.04f);
					idx++;
				}
			}
			sdeg += 10.5f;
			yield return new WaitForSeconds(0.25f);
		}
		info.nState = 0;
		procCurrPattern = null;
	}
	/**
	* @brief 패턴 처리 함수 (Shower)
	*/
	private IEnumerator Shower(float _during)
	{
		Bullet2s.AllFree();
		info.nState = 2;
		GetComponent<Animator>().SetBool("att2", true);
		// The spawner runs 16 x 0.15 = 2.4 s, so it keeps firing about 0.25 s after this pattern
		// ends at 2.15 s.
		StartCoroutine(ProcShowerElem());
		yield return new WaitForSeconds(2.15f);
		info.nState = 0;
		GetComponent<Animator>().SetBool("att2", false);
		procCurrPattern = null;
	}
	/** Shower 용 개별 패턴 */
	IEnumerator ProcShowerElem()
	{
		// Four offsets along local y, 0.75 apart, form a bar perpendicular to the shot direction.
		Vector2[] shape = new Vector2[] { new Vector2(0, 1.125f), new Vector2(0, 0.375f), new Vector2(0, -0.375f), new Vector2(0, -1.125f) };
		Vector2 dir = info.vDir.normalized;
		for (int i = 0; i < 16; ++i)
		{
			// Each volley picks a random heading within 60 degrees either side of vDir.
			float fAngle = UnityEngine.Random.Range(-60f, 60f);
			Vector2 ndir = (Quaternion.Euler(0, 0, fAngle) * dir).normalized;

			float f_z = ndir.y < 0.0f ? 360.0f - Vector2.Angle(ndir, Vector2.right) : Vector2.Angle(ndir, Vector2.right);
			float su = Mathf.Cos(f_z * Mathf.Deg2Rad);
			float sv = Mathf.Sin(f_z * Mathf.Deg2Rad);
			for (int j = 0; j < 4; ++j)
			{
				Vector2 tpos = (Vector2)transform.position;
				// Rotates the offset by f_z; with ndir pointing right (f_z 0), the bar is vertical
				// at y = ±0.375 and ±1.125 around the monster.
				Vector2 ppos = new Vector2(su * shape[j].x - sv * shape[j].y, sv * shape[j].x + su * shape[j].y);
				GameObject elem = Bullet2s.Alloc();
				if (elem != null)
				{
					elem.GetComponent<BulletCtrl>().Pool = Bullet2s;
					elem.GetComponent<BulletCtrl>().Owner = gameObject;
					elem.transform.position = tpos + ppos;
					elem.transform.rotation = Quaternion.Euler(0, 0, f_z);
					elem.GetComponent<LinearMovable>().velocity = (ndir * 7.04f);
				}
			}
			yield return new WaitForSeconds(0.15f);
		}
	}
	#endregion
}
