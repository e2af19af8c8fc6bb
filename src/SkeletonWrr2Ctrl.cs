/*
 * A melee skeleton with a 1.25 default mode speed and 60 HP whose attack animation flag is set
 * once at Init and left on. Its check loop starts no pattern and only mirrors detection into
 * nState: 2 while detected, 0 otherwise. Its one sequenced pattern, TargetHomming, moves it along
 * vDir and sets nState to 1, which the loop overwrites whenever it runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class SkeletonWrr2Ctrl : MonsterBase
{
	public override void Init()
	{
		base.info.fDefaultModeSpeed = (ObscuredFloat)1.25f;
		base.info.fHP = (base.info.fMaxHP = (ObscuredFloat)60f);
		base.Init();
		ComeAnim(StateMachine, CheckWrrState);
		GetComponent<Animator>().SetBool("att", true);
	}

	public override void CancelAllState()
	{
		CancelCurrentState();
		foreach (Coroutine usedCoroutine in liUsedCoroutines)
		{
			StopCoroutine(usedCoroutine);
		}
		liUsedCoroutines.Clear();
	}

	protected override void MakeMonstersSequence()
	{
		List<KeyValuePair<MonsterPattern, ObscuredFloat>> list = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
		list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, (ObscuredFloat)2.5f));
		base.info.liSeq.Add(list);
	}

	protected override void ApplyData()
	{
	}

	private IEnumerator CheckWrrState()
	{
		while (true)
		{
			if ((bool)base.info.bDetected)
			{
				base.info.nState = 2;
			}
			else
			{
				base.info.nState = 0;
			}
			yield return null;
		}
	}

	private IEnumerator TargetHomming(float _during)
	{
		float timer = 0f;
		base.info.nState = 1;
		while (timer < _during)
		{
			base.transform.position += (Vector3)(base.info.vDir * base.info.fRunSpeed * Time.deltaTime);
			timer += Time.deltaTime;
			yield return null;
		}
		procCurrPattern = null;
	}
}
