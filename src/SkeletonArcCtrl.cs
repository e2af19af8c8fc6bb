/*
 * A ranged skeleton that walks toward its target, backs away, and fires fanned volleys of pooled
 * bullets along its facing. Init sets a 0.85 default mode speed and 60 HP, fills a 16-slot bullet
 * pool and passes CheckArcState to ComeAnim. The patterns and the check loop share nState,
 * bRunAway and procCurrPattern. TargetHomming and RunAway set nState to 1, and Fire holds it at 2
 * until its volley ends, then sets it to 0. The loop reads these values to decide what it may stop
 * and start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class SkeletonArcCtrl : MonsterBase
{
	public override void Init()
	{
		base.info.fDefaultModeSpeed = (ObscuredFloat)0.85f;
		base.info.fHP = (base.info.fMaxHP = (ObscuredFloat)60f);
		// A volley allocates 8 bullets per burst and 16 in all, so the pool can run dry while
		// earlier bullets are still out; Fire skips any null Alloc.
		Bullets.Init(16, MyOriBullets[0], null);
		base.Init();
		ComeAnim(StateMachine, CheckArcState);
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
		list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, (ObscuredFloat)2.5f));
		base.info.liSeq.Add(list);
	}

	protected override void ApplyData()
	{
	}

	private IEnumerator CheckArcState()
	{
		while (true)
		{
			if ((bool)base.info.bDetected && !base.info.bRunAway && (int)base.info.nState != 2)
			{
				if (procCurrPattern != null)
				{
					StopCoroutine(procCurrPattern);
					procCurrPattern = null;
				}
				// Outside a retreat or a volley, the running pattern is stopped first; a started
				// Fire or RunAway runs to its end.
				switch (Random.Range(0, 2))
				{
				// Fire starts only from nState 1. After a finished volley nState is 0, so this
				// case leaves no pattern running that frame, because the running one was already
				// stopped above.
				case 0:
					if ((int)base.info.nState == 1)
					{
						procCurrPattern = StartCoroutine(Fire(2.5f));
					}
					break;
				case 1:
					if (!base.info.bRunAway)
					{
						procCurrPattern = StartCoroutine(RunAway(1.5f));
					}
					break;
				}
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

	/// <summary>
	/// If the skeleton is not detected at the start, the retreat is skipped, but bRunAway and
	/// procCurrPattern are still cleared.
	/// </summary>
	private IEnumerator RunAway(float _during)
	{
		if ((bool)base.info.bDetected)
		{
			float timer = 0f;
			base.info.bRunAway = true;
			base.info.nState = 1;
			while (timer < _during)
			{
				base.transform.position += (Vector3)(-base.info.vDir * base.info.fRunSpeed * Time.deltaTime);
				timer += Time.deltaTime;
				yield return null;
			}
		}
		base.info.bRunAway = false;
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
		base.info.nState = 2;
		float slice = 15f;
		float sdeg = -60f;
		// Vector2.Angle returns an unsigned 0 to 180 degrees, so a downward vDir is mirrored into
		// 180 to 360; for example, vDir (0, -1) gives 360 - 90 = 270.
		float ori = ((base.info.vDir.y < 0f) ? (360f - Vector2.Angle(Vector2.right, base.info.vDir)) : Vector2.Angle(Vector2.right, base.info.vDir));
		for (int i = 0; i < 2; i++)
		{
			GetComponent<Animator>().SetBool("att", true);
            SoundManager.Instance.Play("sfx_mon_attack_stick_01");
            for (int j = 0; j < 8; j++)
			{
				GameObject go = Bullets.Alloc();
				// j = 0..7 gives offsets from -60 to -60 + 15 * 7 = 45 degrees around ori, in
				// 15-degree steps.
				float deg = sdeg + slice * (float)j;
				Quaternion rot = Quaternion.Euler(0f, 0f, ori + deg);
				if ((bool)go)
				{
					go.GetComponent<BulletCtrl>().Pool = Bullets;
					go.GetComponent<BulletCtrl>().Owner = base.gameObject;
					go.transform.position = base.transform.Find("Weapon").position;
					go.transform.rotation = rot;
					go.GetComponent<LinearMovable>().velocity = rot * Vector3.right * 5.04f;
				}
			}
			yield return new WaitForSeconds(0.45f);
			GetComponent<Animator>().SetBool("att", false);
		}
		base.info.nState = 0;
		procCurrPattern = null;
	}
}
