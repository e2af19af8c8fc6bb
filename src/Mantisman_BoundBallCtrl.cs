/*
 * Spinning ball bullet handed out by a pool: Init starts a spin loop and a 10-second timer that
 * returns it to Pool, and the trigger handler bounces it off walls, stones and hit points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mantisman_BoundBallCtrl : MonsterBulletBaseCtrl
{
	/** @brief 자신 비활성화 하기 전에 실행 되는 함수 */
	public override void ActionBeforeDispose()
	{
		Pool.Free(gameObject);
	}

	/** @brief 초기화 */
	public void Init()
	{
		StartCoroutine(Rot());
		StartCoroutine(Bounce());
	}
	IEnumerator Rot()
	{
		while (gameObject.activeInHierarchy)
		{
			yield return null;
			// Reapplied each frame so the 1800 degrees per second spin persists; the loop ends
			// once the object is deactivated.
			GetComponent<Rigidbody2D>().angularVelocity = 1800.0f;
		}
	}
	/** 10초 뒤에 터짐 */
	IEnumerator Bounce()
	{
		yield return new WaitForSeconds(10.0f);
		ActionBeforeDispose();
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (!collision.CompareTag("PetsShield"))
		{
			if (collision.CompareTag("HitPoint"))
			{
				// Damage is the owner's MonsterBase attack value; the callback passed in returns
				// the ball to the pool and then reflects its velocity.
				collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt,
				new Action(() =>
				{
					ActionBeforeDispose();
					Vector2 dir = (collision.transform.position - transform.position).normalized;
					Vector2 norm = AppData.GetNormal2D_AtoB(collision.transform.position, transform.position);
					GetComponent<LinearMovable>().velocity = Vector2.Reflect(dir, norm) * 10.0f;
				}), false);
			}
			else if (collision.CompareTag("Wall") || collision.CompareTag("Stone"))
			{
				Vector2 dir = (collision.transform.position - transform.position).normalized;
				Vector2 norm = AppData.GetNormal2D_AtoB(collision.transform.position, transform.position);
				GetComponent<LinearMovable>().velocity = Vector2.Reflect(dir, norm) * 10.0f;
			}
		}
	}
}
