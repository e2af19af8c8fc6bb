using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 몬스터 : 홍염도마뱀 (Lizard_wrr)
/// </summary>
public class LizardWrrCtrl : MonsterBase
{
	#region 초기화
	/// <summary>
	/// Speed and HP are set before base.Init so the base setup starts from these values.
	/// </summary>
	public override void Init()
	{
		info.fDefaultModeSpeed = 0.85f;
		info.fHP = info.fMaxHP = 20.0f;
		base.Init();

		// The first function drives the pattern sequence and the second keeps nState in step with
		// detection.
		ComeAnim(new Func<IEnumerator>(StateMachine), new Func<IEnumerator>(CheckWrrState));
	}
	/**
	* @brief 몬스터 전부 스탑시키는 함수
	* @detail 맵 이동 시 몬스터가 계속 움직이는 이슈로 인해 작성
	*  		  - 참조 사항 : ActionBeforeDie
	*/
	public override void CancelAllState()
	{
		// Stops the running pattern first, then every coroutine tracked in liUsedCoroutines, so
		// nothing keeps moving the monster after a map change.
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
		// The only pattern: home toward the target for 2.5 seconds, repeated by the sequence.
		liKeyMonster.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
		info.liSeq.Add(liKeyMonster);
	}
	/** @brief 객체 데이터 적용 */
	protected override void ApplyData()
	{
	}
	#endregion

	/**
	* @brief 패턴 처리 함수 (TargetHomming)
	* @detail 순서  1. 목표 대상 향해 이동 (지정한 시간동안)
	*/
	private IEnumerator TargetHomming(float _during)
	{
		// nState 1 marks moving; CheckWrrState may overwrite it every frame while detected.
		float timer = 0; info.nState = 1;
		while (timer < _during)
		{
			transform.position = transform.position + ((Vector3)info.vDir * info.fRunSpeed * Time.deltaTime);
			timer += Time.deltaTime;
			yield return null;
		}
		// Clearing procCurrPattern lets the state machine start the next pattern.
		procCurrPattern = null;
	}
	/** 몬스터의 상태를 나타낼 코루틴 */
	IEnumerator CheckWrrState()
	{
		while (true)
		{
			if (info.bDetected)
			{
				// State 2 and the spin sound repeat every frame while bDetected stays true.
				info.nState = 2;
				SoundManager.Instance.Play("sfx_mon_spin_01");
			}
			else { info.nState = 0; }
			yield return null;
		}
	}
	#endregion
}
