/*
 * A caster skeleton that, after a 1 s wind-up, lays 24 pooled bullets in a fixed shape around
 * itself, then slides that shape along its facing while spinning it. Init starts the fill of a
 * 48-slot pool and passes CheckMgcState to ComeAnim. Fire places the bullets with Alloc, and
 * BulletMove then repositions the same pool slots by index every frame. Keeping only one
 * BulletMove in procBulletMove means one formation moves at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class SkeletonMgcCtrl : MonsterBase
{
	/// <summary>
	/// Handle of the latest BulletMove. It is kept apart from procCurrPattern and replaced by each
	/// Fire that reaches its cast.
	/// </summary>
	private Coroutine procBulletMove;

	public override void Init()
	{
		base.info.fDefaultModeSpeed = (ObscuredFloat)0.85f;
		base.info.fHP = (base.info.fMaxHP = (ObscuredFloat)60f);
		// Each formation uses 24 of the 48 slots, and Fire frees all of them before laying out the
		// next one.
		StartCoroutine(Bullets.InitAsync(48, 48, MyOriBullets[0]));
		base.Init();
		ComeAnim(StateMachine, CheckMgcState);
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

	private IEnumerator CheckMgcState()
	{
		while (true)
		{
			// A Fire under way (state 2) is left to finish: it winds up 1 s before it casts. A flee
			// is left to finish too.
			if ((bool)base.info.bDetected && (int)base.info.nState != 2 && !base.info.bRunAway)
			{
				if (procCurrPattern != null)
				{
					StopCoroutine(procCurrPattern);
					procCurrPattern = null;
				}
				switch (Random.Range(0, 2))
				{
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
		GetComponent<Animator>().SetBool("att", true);
		yield return new WaitForSeconds(1f);
		GetComponent<Animator>().SetBool("att", false);
        SoundManager.Instance.Play("sfx_mon_attack_one_02");
        float range = 3f;
		float range2 = 1.5f;
		float deltaV = 0.5f;
		// Freeing every slot first lets this formation's Alloc calls start from an empty pool.
		// BulletMove later reads the bullets back with Get(0..23), not through these Alloc
		// results.
		Bullets.AllFree();
		// Offsets before rotation: four on the axes at 3 units, four diagonals at (±1.5, ±1.5),
		// and sixteen in pairs flanking each axis at 2.5 and 2 out with a 0.5 side offset; for
		// example, entry 8 is (1.5 + 1, 0.5) = (2.5, 0.5).
		Vector3[] array = new Vector3[24]
		{
			new Vector3(range, 0f, 0f),
			new Vector3(0f, range, 0f),
			new Vector3(0f - range, 0f, 0f),
			new Vector3(0f, 0f - range, 0f),
			new Vector3(range2, range2, 0f),
			new Vector3(0f - range2, range2, 0f),
			new Vector3(0f - range2, 0f - range2, 0f),
			new Vector3(range2, 0f - range2, 0f),
			new Vector3(range2 + deltaV * 2f, deltaV, 0f),
			new Vector3(range2 + deltaV * 1f, deltaV, 0f),
			new Vector3(deltaV, range2 + deltaV * 2f, 0f),
			new Vector3(deltaV, range2 + deltaV * 1f, 0f),
			new Vector3(0f - (range2 + deltaV * 2f), deltaV, 0f),
			new Vector3(0f - (range2 + deltaV * 1f), deltaV, 0f),
			new Vector3(0f - deltaV, range2 + deltaV * 2f, 0f),
			new Vector3(0f - deltaV, range2 + deltaV * 1f, 0f),
			new Vector3(0f - (range2 + deltaV * 2f), 0f - deltaV, 0f),
			new Vector3(0f - (range2 + deltaV * 1f), 0f - deltaV, 0f),
			new Vector3(0f - deltaV, 0f - (range2 + deltaV * 2f), 0f),
			new Vector3(0f - deltaV, 0f - (range2 + deltaV * 1f), 0f),
			new Vector3(range2 + deltaV * 2f, 0f - deltaV, 0f),
			new Vector3(range2 + deltaV * 1f, 0f - deltaV, 0f),
			new Vector3(deltaV, 0f - (range2 + deltaV * 2f), 0f),
			new Vector3(deltaV, 0f - (range2 + deltaV * 1f), 0f)
		};
		float ori = ((base.info.vDir.y < 0f) ? (360f - Vector2.Angle(Vector2.right, base.info.vDir)) : Vector2.Angle(Vector2.right, base.info.vDir));
		float sin = Mathf.Sin(ori * Mathf.Deg2Rad);
		float cos = Mathf.Cos(ori * Mathf.Deg2Rad);
		// Center and direction are captured at cast time, so the formation travels from where the
		// skeleton stood and does not follow it.
		Vector3 center = base.transform.position;
		Vector2 starDir = base.info.vDir;
		for (int k = 0; k < array.Length; k++)
		{
			// This is a standard 2D rotation by ori; for example, ori 90 turns the offset (3, 0)
			// into (0, 3).
			float x = cos * array[k].x - sin * array[k].y;
			float y = sin * array[k].x + cos * array[k].y;
			Vector3 pos = new Vector3(x, y, 0f);
			GameObject go = Bullets.Alloc();
			if ((bool)go)
			{
				go.GetComponent<BulletCtrl>().Owner = base.gameObject;
				go.GetComponent<BulletCtrl>().Pool = Bullets;
				go.transform.position = center + pos;
			}
		}
		// BulletMove is not stored in procCurrPattern, so stopping the pattern does not stop the
		// formation. The last formation's move is stopped, since the new one reuses its slots.
		if (procBulletMove != null)
		{
			StopCoroutine(procBulletMove);
		}
		procBulletMove = StartCoroutine(BulletMove(ori, starDir, center, array));
		// nState stays 2 through this wait as well. With the 1 s wind-up, the check loop leaves
		// the skeleton alone for about 3.5 s per cast while BulletMove carries on.
		yield return new WaitForSeconds(_during);
		base.info.nState = 0;
		procCurrPattern = null;
	}

	private IEnumerator BulletMove(float _ori_deg, Vector2 _dir, Vector3 _center, Vector3[] _shape)
	{
		float timer = 0f;
		float mtimer = 20f;
		float rot = 0f;
		float range = 100f;
		Vector2 start = Vector2.zero;
		Vector2 end = start + _dir.normalized * range;
		while (timer < mtimer)
		{
			float sin = Mathf.Sin((_ori_deg + rot) * Mathf.Deg2Rad);
			float cos = Mathf.Cos((_ori_deg + rot) * Mathf.Deg2Rad);
			Vector2 pos = Vector2.Lerp(start, end, timer / mtimer);
			for (int k = 0; k < _shape.Length; k++)
			{
				float x = cos * _shape[k].x - sin * _shape[k].y;
				float y = sin * _shape[k].x + cos * _shape[k].y;
				Vector3 offset = new Vector3(x, y, 0f);
				// Bullets are looked up by slot index each frame, and an empty slot is skipped.
				GameObject go = Bullets.Get(k);
				if ((bool)go)
				{
					go.GetComponent<BulletCtrl>().Owner = base.gameObject;
					go.GetComponent<BulletCtrl>().Pool = Bullets;
					go.transform.position = _center + new Vector3(pos.x, pos.y, 0f) + offset;
				}
			}
			yield return null;
			// Time advances after the yield, so the first frame uses timer 0 and rot 0, which
			// matches the layout Fire just placed.
			timer += Time.deltaTime;
			rot += Time.deltaTime * 180f;
		}
	}
}
