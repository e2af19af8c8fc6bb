/*
 * Fires a slow electric projectile. Fire charges the skill's MP cost, clears the attack flag, then
 * runs the launch animation and a range watcher side by side. The animation turns the player to
 * the aim direction, places the projectile on the third magic circle and starts its sound. After
 * 0.1 s it gives the projectile a speed of 7.5 units/s, and it hides the circle 0.5 s later.
 * Collisions damage hit points, and the projectile is disposed at walls, at stones that ask for
 * it, or 20 units from the player.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightingBall : SkillBaseCtrl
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
		// The raw move direction is passed through GetSkillDir before it becomes the fire
		// direction.
		vSkillFireDir = _ctrl.GetSkillDir(vSkillFireDir);

		_ctrl.info.vDir = vSkillFireDir;
		_ctrl.CalcRotationFromVector(vSkillFireDir);

		_ctrl.MagicCircles[2].SetActive(true);
		_ctrl.MagicCircles[2].GetComponent<MagicCircle>().Fire();

		transform.position = _ctrl.MagicCircles[2].transform.position;
		transform.rotation = GetSkillRotation();

		SoundManager.Instance.Play("sfx_skill_electric_ball+chain_01");

		yield return new WaitForSeconds(0.1f);

		// Movement starts only after the 0.1 s wait, so the projectile sits on the circle while it
		// fades in.
		GetComponent<LinearMovable>().velocity = vSkillFireDir * 7.5f;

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
			// SkillDispose is handed to ProcessHit as the callback instead of being called here.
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
			if (obj.CheckBulletDispose())
				SkillDispose();
			obj.CheckStateAndAction();
		}
	}

	public override IEnumerator CheckDisposePoint()
	{
		while (true)
		{
			float dist = 20f;
			// This is checked every frame. With a still player, 20 units at 7.5 units/s takes
			// about 2.7 s, so disposal comes roughly 2.8 s after Fire.
			if (Vector2.Distance(Player.transform.position, transform.position) >= dist)
			{
				SkillDispose();
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Stops the sound started in Anim before the base class returns the object to the pool.
	/// </summary>
	public override void SkillDispose()
	{
		SoundManager.Instance.Stop("sfx_skill_electric_ball+chain_01");

		base.SkillDispose();
	}
}
