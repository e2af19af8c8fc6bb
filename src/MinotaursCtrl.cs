/*
 * Drives a 60-HP monster that alternates moving along info.vDir with a two-wave fan attack. The
 * attack uses two pools, Bullets and Bullet2s, which are filled asynchronously after base.Init.
 * Fire telegraphs the attack, frees both pools, then starts Ho coroutines that each spray a fan,
 * pause it and send it onward; Fire does not wait for them. CheckWrrState updates detection and
 * nState every frame and sets att2 only while no pattern runs. ActionBeforeDie frees both pools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class MinotaursCtrl : MonsterBase
{
	private ObjectPool Bullet2s = new ObjectPool();

	public override void Init()
	{
		info.fDefaultModeSpeed = 1.25f;
		info.fHP = (info.fMaxHP = 60f);
		base.Init();
		StartCoroutine(Bullets.InitAsync(12, 12, MyOriBullets[0]));
		StartCoroutine(Bullet2s.InitAsync(6, 6, MyOriBullets[1]));
		ComeAnim(new Func<IEnumerator>[] { StateMachine, CheckWrrState });
	}

	public override void CancelAllState()
	{
		CancelCurrentState();
		foreach (Coroutine lUsedCoroutine in liUsedCoroutines)
		{
			StopCoroutine(lUsedCoroutine);
		}
		liUsedCoroutines.Clear();
	}

	public override void ActionBeforeDie()
	{
		Bullets.AllFree();
		Bullet2s.AllFree();
	}

	protected override void MakeMonstersSequence()
	{
		List<KeyValuePair<MonsterPattern, ObscuredFloat>> list = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
		list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
		list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
		info.liSeq.Add(list);
	}

	protected override void ApplyData()
	{
	}

	private IEnumerator CheckWrrState()
	{
		while (true)
		{
			if (Target != null)
			{
				info.bDetected = Vector2.Distance(Target.transform.position, base.transform.position) <= (float)info.fDetectRange;
			}
			if (info.bDetected)
			{
				info.nState = 2;
			}
			else
			{
				info.nState = 0;
			}
			if (procCurrPattern == null)
			{
				GetComponent<Animator>().SetBool("att2", info.bDetected);
			}
			yield return null;
		}
	}

	private IEnumerator TargetHomming(float _during)
	{
		float timer = 0f;
		info.nState = 1;
		while (timer < _during)
		{
			base.transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
			timer += Time.deltaTime;
			yield return null;
		}
		procCurrPattern = null;
	}

	private IEnumerator Fire(float _during)
	{
		if (!IsAttackableState())
		{
			yield return null;
			procCurrPattern = null;
			yield break;
		}
		info.nState = 2;
		GetComponent<Animator>().SetBool("att", value: true);
		// The att animation plays for 0.5 s as a telegraph before any shot.
		yield return new WaitForSeconds(0.5f);
		GetComponent<Animator>().SetBool("att", value: false);
		info.nState = 1;
		// Both pools are freed before the 18 shots below, 12 from Bullets and 6 from Bullet2s.
		Bullets.AllFree();
		Bullet2s.AllFree();
		// center is captured once, so both waves start from the same point even if the monster
		// moves during the 0.6 s gap.
		Vector3 center = base.transform.position;
		SoundManager.Instance.Play("sfx_mon_attack_one_01");
		StartCoroutine(Ho(4, Quaternion.Euler(0f, 0f, -45f) * info.vDir, center, Bullets));
		StartCoroutine(Ho(4, info.vDir, center, Bullets));
		StartCoroutine(Ho(4, Quaternion.Euler(0f, 0f, 45f) * info.vDir, center, Bullets));
		yield return new WaitForSeconds(0.6f);
		SoundManager.Instance.Play("sfx_mon_attack_one_01");
		StartCoroutine(Ho(3, Quaternion.Euler(0f, 0f, -22.5f) * info.vDir, center, Bullet2s));
		StartCoroutine(Ho(3, Quaternion.Euler(0f, 0f, 22.5f) * info.vDir, center, Bullet2s));
		yield return new WaitForSeconds(0.6f);
		procCurrPattern = null;
	}

	private IEnumerator Ho(int _count, Vector2 _startdir, Vector3 _center, ObjectPool _pool)
	{
		List<GameObject> liWho = new List<GameObject>();
		// The fan spans 10 degrees per bullet centred on _startdir: 4 bullets get -20, -10, 0 and
		// 10, and 3 bullets get -15, -5 and 5.
		float totalAngle = (float)_count * 10f;
		float sliceAngle = totalAngle / (float)_count;
		float vStart = (0f - totalAngle) / 2f;
		for (int i = 0; i < _count; i++)
		{
			float num = vStart + sliceAngle * (float)i;
			Vector2 vDir = Quaternion.Euler(0f, 0f, num) * _startdir;
			GameObject gameObject = _pool.Alloc();
			if ((bool)gameObject)
			{
				gameObject.GetComponent<BulletCtrl>().Owner = base.gameObject;
				gameObject.GetComponent<BulletCtrl>().Pool = _pool;
				gameObject.transform.position = _center;
				gameObject.GetComponent<LinearMovable>().velocity = vDir * 5.04f;
				liWho.Add(gameObject);
			}
		}
		// Bullets fly for 0.5 s and hold still for 0.2 s, then all resume along _startdir at 5.04,
		// turning the spread into parallel lines.
		yield return new WaitForSeconds(0.5f);
		for (int j = 0; j < liWho.Count; j++)
		{
			// The bool test skips bullets whose GameObject has been destroyed in the meantime.
			if ((bool)liWho[j])
			{
				liWho[j].GetComponent<LinearMovable>().velocity = Vector2.zero;
			}
		}
		yield return new WaitForSeconds(0.2f);
		for (int k = 0; k < liWho.Count; k++)
		{
			if ((bool)liWho[k])
			{
				liWho[k].GetComponent<LinearMovable>().velocity = _startdir * 5.04f;
			}
		}
	}
}
