/*
 * Fires a fast electric projectile with the same launch, hit and range rules as the slower ball.
 * Fire charges MP and clears the attack flag, then starts the animation and the 20-unit range
 * watcher. The animation aims the player, puts the bolt on the third magic circle and plays its
 * sound. After 0.1 s it sets the speed to 35 units/s and hides the circle 0.5 s after that.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightingBolt : SkillBaseCtrl
{
	public override void Fire()
	{
		StartCoroutine(Anim());

		PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
		info.nMP = (ObscuredInt)((int)info.nMP - nCost);
		Player.GetComponent<PlayerCtrl>().info.bAtt = (ObscuredBool)false;

		StartCoroutine(CheckDisposePoint());
	}

	IEnumerator Anim()
	{
		PlayerCtrl _ctrl = Player.GetComponent<PlayerCtrl>();

		vSkillFireDir = _ctrl.info.vMoveDir;
		vSkillFireDir = _ctrl.GetSkillDir(vSkillFireDir);
		// The player's facing is set to the fire direction before its rotation is computed from
		// it.
		_ctrl.info.vDir = vSkillFireDir;

		_ctrl.CalcRotationFromVector(vSkillFireDir);

		_ctrl.MagicCircles[2].SetActive(true);
		_ctrl.MagicCircles[2].GetComponent<MagicCircle>().Fire();

		transform.position = _ctrl.MagicCircles[2].transform.position;
		transform.rotation = GetSkillRotation();

		SoundManager.Instance.Play("sfx_skill_electric_bolt_01");

		yield return new WaitForSeconds(0.1f);

		// At 35 units/s the bolt covers 20 units in about 0.57 s, so with a still player it leaves
		// range about 0.67 s after Fire.
		GetComponent<LinearMovable>().velocity = vSkillFireDir * 35f;

		yield return new WaitForSeconds(0.5f);

		_ctrl.MagicCircles[2].SetActive(false);
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("HitPoint"))
		{
			float dm = AppData.GetPlayerSkillDm(Player, this);
			bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
			if (bCritical)
			{
				dm *= 1.5f;
			}
			// SkillDispose goes to ProcessHit as its callback, so disposal on a hit is left to the
			// hit point.
			collision.GetComponent<HitPoint>().ProcessHit(Player, dm, SkillDispose, bCritical);
			collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
		}
		else if (collision.CompareTag("Wall"))
		{
			SkillDispose();
		}
		else if (collision.CompareTag("Stone"))
		{
			var obj = collision.gameObject.GetComponent<StoneBaseCtrl>();
			if( obj.CheckBulletDispose() )
				SkillDispose();
			obj.CheckStateAndAction();
		}
	}

	public override IEnumerator CheckDisposePoint()
	{
		while (true)
		{
			float dist = 20f;
			// Distance is measured from the player's current position, so a moving player changes
			// when the bolt is disposed.
			if (Vector2.Distance(Player.transform.position, transform.position) >= dist)
			{
				SkillDispose();
				break;
			}
			yield return null;
		}
	}
}
