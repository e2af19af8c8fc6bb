/*
 * Drives a 60-HP monster that alternates moving along info.vDir with a three-volley bullet spread
 * drawn from the Bullets pool. CheckWrrState runs every frame, setting info.bDetected and nState
 * from the target distance. It drives the att2 animation only while procCurrPattern is null. Each
 * pattern clears procCurrPattern when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Minotaurs2Ctrl : MonsterBase
{
	public override void Init()
	{
		info.fDefaultModeSpeed = 1.25f;
		info.fHP = (info.fMaxHP = 60f);
		Bullets.Init(9, MyOriBullets[0], null);
		base.Init();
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
		// When the monster is not attackable, Fire yields one frame and clears procCurrPattern
		// without shooting.
		if (!IsAttackableState())
		{
			yield return null;
			procCurrPattern = null;
			yield break;
		}
		info.nState = 2;
		GetComponent<Animator>().SetBool("att", value: true);
		if (Bullets.IsAllUsed())
		{
			Bullets.AllFree();
		}
		SoundManager.Instance.Play("sfx_mon_attack_dia_01");
		float arcSlice = 30f;
		// startDeg is -45, so k = 0, 1 and 2 give offsets of -45, -15 and 15 degrees from
		// info.vDir. Three volleys 0.5 s apart make nine shots at speed 5.04.
		float startDeg = (0f - arcSlice) * 1.5f;
		for (int j = 0; j < 3; j++)
		{
			for (int k = 0; k < 3; k++)
			{
				GameObject bullet = Bullets.Alloc();
				float addDeg = startDeg + arcSlice * k;
				// A null result from Alloc skips only that shot.
				if ((bool)bullet)
				{
					bullet.GetComponent<BulletCtrl>().Pool = Bullets;
					bullet.GetComponent<BulletCtrl>().Owner = base.gameObject;
					bullet.transform.position = base.transform.position;
					bullet.transform.rotation = base.transform.rotation;
					bullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0f, 0f, addDeg) * info.vDir * 5.04f);
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
		// Holds the att animation 0.45 s after the last volley before resetting it.
		yield return new WaitForSeconds(0.45f);
		info.nState = 0;
		GetComponent<Animator>().SetBool("att", value: false);
		procCurrPattern = null;
	}
}
