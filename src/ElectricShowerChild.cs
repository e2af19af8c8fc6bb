/*
 * Fades a spawned child sprite in over 0.1 seconds once Init is called. On trigger contact it
 * damages a hit point, returns itself to its pool at a wall, or lets a stone decide whether the
 * child is consumed. Damage and ailments come from the parent skill and its controller's player.
 */
using UnityEngine;
using System.Collections;

public class ElectricShowerChild : SkillChildBase
{
	public void Init()
	{
		StartCoroutine(Anim());
	}

	IEnumerator Anim()
	{
		SpriteRenderer spr = this.gameObject.GetComponent<SpriteRenderer>();

		float timer = 0f;
		float mtimer = 0.1f;

		Color start = new Color(1f, 1f, 1f, 0f);
		Color end = new Color(1f, 1f, 1f, 1f);

		while (timer < mtimer)
		{
			spr.color = Color.Lerp(start, end, timer / mtimer);
			yield return null;
			timer += Time.deltaTime;
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("HitPoint"))
		{
			float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
			bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
			if (bCritical)
			{
				// A critical hit adds half again to the damage, e.g. 20 becomes 30.
				dm *= 1.5f;
			}
			collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose, bCritical);
			collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
		}
		else if (collision.CompareTag("Wall"))
		{
			ActionBeforeDispose();
		}
		else if (collision.CompareTag("Stone"))
		{
			var obj = collision.gameObject.GetComponent<StoneBaseCtrl>();
			if( obj.CheckBulletDispose() )
				ActionBeforeDispose();
			// The stone runs its own state action whether or not the child was disposed.
			obj.CheckStateAndAction();
		}
	}
}
