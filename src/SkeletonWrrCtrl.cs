/*
 * A skeleton that throws a spinning orb, which sends out rings of four bullets as it flies. Init
 * fills two pools, three orbs and 36 bullets, and passes CheckWrrState to ComeAnim;
 * ActionBeforeDie frees both pools. Once TargetHomming sets nState to 1, the check loop starts
 * Fire. Fire winds up, launches one orb from orvs and hands it to Bullet, which fires three rings
 * from the orb's current position 1.5 s apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class SkeletonWrrCtrl : MonsterBase
{
	/// <summary>
	/// Orb pool, kept separate from Bullets so that orbs and ring bullets draw on their own slot
	/// counts.
	/// </summary>
	public ObjectPool orvs = new ObjectPool();

	public override void Init()
	{
		base.info.fDefaultModeSpeed = (ObscuredFloat)1.25f;
		base.info.fHP = (base.info.fMaxHP = (ObscuredFloat)60f);
		orvs.Init(3, MyOriBullets[0], null);
		Bullets.Init(36, MyOriBullets[1], null);
		base.Init();
		ComeAnim(StateMachine, CheckWrrState);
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

	public override void ActionBeforeDie()
	{
		orvs.AllFree();
		Bullets.AllFree();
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

	private IEnumerator CheckWrrState()
	{
		while (true)
		{
			// A Fire under way (state 2) is left to finish: it winds up 1 s before it throws.
			if ((bool)base.info.bDetected && (int)base.info.nState != 2)
			{
				if (procCurrPattern != null)
				{
					StopCoroutine(procCurrPattern);
					procCurrPattern = null;
				}
				// Fire starts only from state 1, which TargetHomming sets; any other running
				// pattern is stopped each detected frame first.
				if ((int)base.info.nState == 1)
				{
					procCurrPattern = StartCoroutine(Fire(2.5f));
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

	private IEnumerator Fire(float _during)
	{
		if (!IsAttackableState())
		{
			yield return null;
			procCurrPattern = null;
			yield break;
		}
		base.info.nState = 2;
		GetComponent<Animator>().SetBool("att", true);
		yield return new WaitForSeconds(1f);
		GetComponent<Animator>().SetBool("att", false);

		// Target is null while the orb is launched and is then reassigned by tag lookup. Target
		// therefore ends as the Player-tagged object, or null if there is none, whatever it was
		// before.
		base.Target = null;
		GameObject go = orvs.Alloc();
		if ((bool)go)
		{
            SoundManager.Instance.Play("sfx_mon_spin_01");
            go.GetComponent<SkullOrv>().Pool = orvs;
			go.GetComponent<SkullOrv>().Owner = base.gameObject;
			go.transform.position = base.transform.position;
			// The orb's speed scales with the length of vDir, while ring bullets use the
			// normalized direction at exactly 5.04.
			go.GetComponent<LinearMovable>().velocity = base.info.vDir * 5.04f;
			go.GetComponent<LinearRotatable>().angularVelocity = 360f;
			// Bullet is not kept in procCurrPattern, so rings keep coming after Fire has ended.
			StartCoroutine(Bullet(go, base.info.vDir));
		}
		base.Target = GameObject.FindGameObjectWithTag("Player");
		base.info.nState = 0;
		procCurrPattern = null;
	}

	private IEnumerator Bullet(GameObject _orv, Vector2 _startdir)
	{
		float stack = 0f;
		float sec = 1.5f;
		SoundManager.Instance.Play("sfx_mon_attack_stick_02");
		for (int j = 0; j < 3; j++)
		{
			Vector2 ori_dir = _startdir.normalized;
			// Each ring adds 360 / 1.5 = 240 degrees. Ring 1 fires at 240, 330, 60 and 150 degrees
			// from the start direction, ring 2 at 120, 210, 300 and 30, and ring 3 at 0, 90, 180
			// and 270.
			stack += 360f / sec;
			for (int i = 0; i < 4; i++)
			{
				float deg = stack + (float)(i * 90);
				Vector2 dir = Quaternion.Euler(0f, 0f, deg) * ori_dir;
				float alp = ((dir.y < 0f) ? (360f - Vector2.Angle(Vector2.right, dir)) : Vector2.Angle(Vector2.right, dir));
				GameObject go3 = Bullets.Alloc();
				if ((bool)go3)
				{
					go3.GetComponent<BulletCtrl>().Owner = base.gameObject;
					go3.GetComponent<BulletCtrl>().Pool = Bullets;
					go3.transform.position = _orv.transform.position;
					go3.transform.rotation = Quaternion.Euler(0f, 0f, alp);
					go3.GetComponent<LinearMovable>().velocity = dir * 5.04f;
				}
			}
			yield return new WaitForSeconds(sec);
		}
	}
}
