/*
 * Strike sprite that a ThunderCalling parent moves around. Spark hides it for 0.1 s and then shows
 * it again, keeping its other colour channels. Any hit point it touches takes damage and ailments
 * from the parent skill's values.
 */
using System.Collections;
using UnityEngine;

public class Thunder : MonoBehaviour
{
	public void Spark()
	{
		StartCoroutine(SparkProc());
	}

	IEnumerator SparkProc()
	{
		Color col = GetComponent<SpriteRenderer>().color;
		col.a = 0f;
		GetComponent<SpriteRenderer>().color = col;

		yield return new WaitForSeconds(0.1f);

		col.a = 1f;
		GetComponent<SpriteRenderer>().color = col;
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("HitPoint"))
		{
			SkillCtrl _ctrl;
			// Requires the parent object to carry ThunderCalling; that skill's Ctrl supplies the
			// caster.
			_ctrl = transform.parent.gameObject.GetComponent<ThunderCalling>().Ctrl;

			float dm = AppData.GetPlayerSkillDm(_ctrl.Player, transform.parent.gameObject.GetComponent<ThunderCalling>());
			bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, _ctrl.Player);
			if (bCritical)
			{
				// Critical hits deal 1.5 times the damage, the same rule the projectiles use.
				dm *= 1.5f;
			}
			// No callback is passed, so a hit never ends the skill.
			collision.GetComponent<HitPoint>().ProcessHit(_ctrl.Player, dm, null, bCritical);
			collision.GetComponent<HitPoint>().ProcessStatusAilments(_ctrl.Player, transform.parent.gameObject.GetComponent<ThunderCalling>().eStatusAilmentsType, transform.parent.gameObject.GetComponent<ThunderCalling>().nStep);
		}
	}
}
