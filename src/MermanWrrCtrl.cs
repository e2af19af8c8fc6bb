/*
 * Drives a 20-HP monster whose only sequence pattern drifts along info.vDir, while AutoCharge, on
 * its own one-second timer, can swap the running pattern for a dash at the target. CheckWrrState
 * pulses the att animation and nState while info.bDetected is set. Charge and TargetHomming share
 * procCurrPattern and the bCharged and bHumming flags. bCharged is true only during the dash
 * movement and slash, and that is what keeps AutoCharge from starting another dash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class MermanWrrCtrl : MonsterBase
{
	public override void Init()
	{
		info.fDefaultModeSpeed = 0.85f;
		info.fHP = (info.fMaxHP = 20f);
		base.Init();
		ComeAnim(new Func<IEnumerator>[] { StateMachine, CheckWrrState, AutoCharge });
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
		list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1f));
		info.liSeq.Add(list);
	}

	protected override void ApplyData()
	{
	}

	private IEnumerator AutoCharge()
	{
		// The local detectRange sets the dash band; info.fDetectRange separately drives bDetected.
		float detectRange = 5f;
		float chargingRange = 0.25f;
		while (true)
		{
			if (Target != null)
			{
				float num = Vector2.Distance(Target.transform.position, base.transform.position);
				info.bDetected = num <= (float)info.fDetectRange;
				// A dash triggers only when 5 <= distance < 5.25 at a one-second sample, so 5.1
				// starts Charge while 4.9 or 5.3 does not.
				if (num >= detectRange && num < detectRange + chargingRange && !info.bCharged)
				{
					if (procCurrPattern != null)
					{
						StopCoroutine(procCurrPattern);
						procCurrPattern = null;
					}
					// After the stop above, procCurrPattern is null here, so Charge starts
					// whenever the band test passes.
					if (procCurrPattern == null)
					{
						procCurrPattern = StartCoroutine(Charge(2.5f));
					}
				}
			}
			GetComponent<Animator>().SetBool("att", info.bDetected);
			yield return new WaitForSeconds(1f);
		}
	}

	private IEnumerator CheckWrrState()
	{
		while (true)
		{
			if (info.bDetected)
			{
				info.nState = 2;
				GetComponent<Animator>().SetBool("att", value: true);
				yield return new WaitForSeconds(0.15f);
				info.nState = 0;
				GetComponent<Animator>().SetBool("att", value: false);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Moves at fRunSpeed units per second for _during seconds, clears bCharged, and releases
	/// procCurrPattern at the end.
	/// </summary>
	private IEnumerator TargetHomming(float _during)
	{
		float timer = 0f;
		info.nState = 1;
		info.bHumming = true;
		info.bCharged = false;
		while (timer < _during)
		{
			base.transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
			timer += Time.deltaTime;
			yield return null;
		}
		procCurrPattern = null;
	}

	private IEnumerator Charge(float _during)
	{
		info.nState = 1;
		GetComponent<Animator>().SetBool("att2", value: true);
		yield return new WaitForSeconds(0.2f);
		// Target and start are read after the 0.2 s windup, so the dash aims at where the target
		// is then.
		Vector2 vTargetPos = Target.transform.position;
		Vector2 vStart = base.transform.position;
		Vector2 normalized = (vTargetPos - vStart).normalized;
		float num = Vector2.Distance(vTargetPos, vStart);
		List<RaycastHit2D> list = new List<RaycastHit2D>(Physics2D.RaycastAll(vStart, normalized, num));
		if (list.Count > 0)
		{
			// Only Wall and Stone hits count. They are ordered by the distance from vStart to each
			// collider's object position, and the first one's ray hit distance is used. For
			// example, a hit at 3 gives num 2.4, stopping the dash at 80% of the way.
			List<RaycastHit2D> list2 = list.Where((RaycastHit2D h) => h.collider.CompareTag("Wall") || h.collider.CompareTag("Stone")).OrderBy((RaycastHit2D h) => Vector2.Distance(h.collider.gameObject.transform.position, vStart)).ToList();
			if (list2 != null && list2.Count > 0)
			{
				num = list2[0].distance * 0.8f;
				vTargetPos = vStart + normalized * num;
			}
		}
		yield return new WaitForSeconds(0.5f);
		float timer = 0f;
		float duringTime = 0.25f;
		base.transform.Find("ShaSha").gameObject.SetActive(value: true);
		base.transform.Find("ShaSha").gameObject.GetComponent<ParticleSystem>().Play();
		info.bHumming = false;
		info.bCharged = true;
		SoundManager.Instance.Play("sfx_mon_dash_01");
		while (timer < duringTime)
		{
			yield return null;
			timer += Time.deltaTime;
			// Vector2.Lerp clamps its factor at 1, so the overshoot on the last frame stays at
			// vTargetPos.
			Vector3 vector = Vector2.Lerp(vStart, vTargetPos, timer / duringTime);
			normalized = (vTargetPos - vStart).normalized;
			// Vector2.Angle gives 0 to 180, so downward headings are mirrored into 180 to 360; for
			// example, (0,-1) gives 90 and then z 270.
			float z = ((!(normalized.y < 0f)) ? Vector2.Angle(Vector2.right, normalized) : (360f - Vector2.Angle(Vector2.right, normalized)));
			base.transform.position = new Vector3(vector.x, vector.y, 0f);
			base.transform.rotation = Quaternion.Euler(0f, 0f, z);
		}
		base.transform.position = new Vector3(vTargetPos.x, vTargetPos.y, 0f);
		base.transform.Find("ShaSha").gameObject.GetComponent<ParticleSystem>().Stop();
		base.transform.Find("ShaSha").gameObject.SetActive(value: false);
		GetComponent<Animator>().SetBool("att2", value: false);
		GetComponent<Animator>().SetBool("att", value: true);
		info.nState = 2;
		SoundManager.Instance.Play("sfx_mon_cut_01");
		yield return new WaitForSeconds(0.15f);
		GetComponent<Animator>().SetBool("att", value: false);
		// Clearing bCharged lets AutoCharge trigger another dash.
		info.bHumming = true;
		info.bCharged = false;
		info.nState = 1;
		procCurrPattern = null;
	}
}
