/*
 * Shows a thorn hazard at a spot: a warning sprite fades in, then the thorn appears and can hurt
 * the player. Init resets each placement by hiding the thorn, turning off the collider and
 * restarting First.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreeThron : MonoBehaviour
{
	[HideInInspector]
	public GameObject owner;

	GameObject first;
	GameObject thron;

	public void Init()
	{
		first = transform.Find("Check").gameObject;
		thron = transform.Find("Thron").gameObject;
		thron.SetActive(false);
		gameObject.GetComponent<CircleCollider2D>().enabled = false;
		StartCoroutine(First());
	}

	IEnumerator First()
	{
		float timer = 0f;
		float mtimer = 0.5f;

		while (timer < mtimer)
		{
			yield return null;
			timer += Time.deltaTime;

			Color c = first.GetComponent<SpriteRenderer>().color;
			// Alpha rises from 0 to 1 over 0.5 seconds; at 0.25 seconds it is 0.5.
			c.a = timer / mtimer;
			first.GetComponent<SpriteRenderer>().color = c;
		}
		yield return new WaitForSeconds(0.15f);
		thron.SetActive(true);
		// The collider comes on together with the visible thorn, 0.15 seconds after the warning is
		// fully shown.
		gameObject.GetComponent<CircleCollider2D>().enabled = true;
		yield return new WaitForSeconds(0.15f);
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("Player") || collision.CompareTag("Wall"))
		{
			GameObject target = collision.gameObject;

			if (collision.CompareTag("Player"))
			{
				PlayerCtrl.PlayerInfo mpi = target.GetComponent<PlayerCtrl>().info;
				mpi.fHP -= owner.GetComponent<MonsterBase>().info.fAtt;

				target.GetComponent<PlayerCtrl>().HitAnim();
			}
			// A wall contact and a player contact both return the thorn to the owner's throns
			// pool.
			owner.GetComponent<BossTreeCtrl>().throns.Free(gameObject);
		}
	}
}
