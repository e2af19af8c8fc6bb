/*
 * Pooled shield bullet that Init arms with a 2-second timer returning it to Pool; while it is out,
 * a physical collision with the player costs them 1 HP and plays their hit animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mantisman_ShieldCtrl : MonsterBulletBaseCtrl
{
	/** @brief 자신 비활성화 하기 전에 실행 되는 함수 */
	public override void ActionBeforeDispose()
	{
		Pool.Free(gameObject);
	}

	/** @brief 초기화 */
	public void Init()
	{
		StartCoroutine(Shield());
	}
	/** 2초 뒤에 터짐 */
	IEnumerator Shield()
	{
		yield return new WaitForSeconds(2.0f);
		ActionBeforeDispose();
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (!collision.collider.CompareTag("PetsShield"))
			if (collision.collider.CompareTag("Player") ||
				collision.collider.CompareTag("Wall") || collision.collider.CompareTag("Stone"))
			{
				GameObject other = collision.gameObject;
				if (collision.collider.CompareTag("Player"))
				{
					// Walls and stones pass the tag check above but change nothing; only the
					// player branch acts.
					PlayerCtrl.PlayerInfo info = other.GetComponent<PlayerCtrl>().info;
					info.fHP -= 1.0f;
					other.GetComponent<PlayerCtrl>().HitAnim();
				}
			}
	}
}
