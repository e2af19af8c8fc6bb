/*
 * Steers a small tree spawned by the boss toward the player and then makes it burst. Init hides
 * its collider and particle and starts Targeting. After five seconds of homing, the collider and
 * particle come on, and 0.7 seconds later the tree asks its owner's BossTreeCtrl for a MiniBoom at
 * its position and frees itself to minis. A trigger contact with the player or a wall ends it
 * earlier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniTree : MonoBehaviour
{
	[HideInInspector]
	public GameObject owner;

	public void Init()
	{
		GetComponent<CircleCollider2D>().enabled = false;
		transform.Find("DieParticle").gameObject.SetActive(false);
		StartCoroutine(Targeting());
	}

	IEnumerator Targeting()
	{
		float timer = 0f;
		float mtimer = 5f;
		float tump = 0.7f;

		GameObject Target = GameObject.FindGameObjectWithTag("Player");

		while (timer < mtimer)
		{
			yield return null;
			timer += Time.deltaTime;

			// After 2.5 seconds the launch velocity is zeroed, leaving only the 1.5
			// units-per-second drift toward the player.
			if (timer > mtimer / 2)
				gameObject.GetComponent<LinearMovable>().velocity = Vector2.zero;

			Vector3 dir = (Target.transform.position - transform.position).normalized;
			float angle = 0f;


			// Uses the same 0-to-360 angle mapping as the boss bullets, so the tree faces the
			// player.
			if (dir.y > 0)
			{
				angle = Vector2.Angle(Vector2.right, dir);
			}
			else
			{
				angle = 360f - Vector2.Angle(Vector2.right, dir);
			}

			transform.rotation = Quaternion.Euler(0, 0, angle);


			transform.position += dir * 1.5f * Time.deltaTime;
		}
		GetComponent<CircleCollider2D>().enabled = true;
		transform.Find("DieParticle").gameObject.SetActive(true);
		yield return new WaitForSeconds(tump);

		owner.GetComponent<BossTreeCtrl>().MiniBoom(gameObject.transform.position);
		owner.GetComponent<BossTreeCtrl>().minis.Free(gameObject);

	}

	/// <summary>
	/// Init keeps the CircleCollider2D disabled until Targeting's five seconds pass, so contacts
	/// through it come only afterward; a contact frees the tree without calling MiniBoom.
	/// </summary>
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

			transform.Find("DieParticle").gameObject.SetActive(true);
			owner.GetComponent<BossTreeCtrl>().minis.Free(gameObject);
		}

	}
}
