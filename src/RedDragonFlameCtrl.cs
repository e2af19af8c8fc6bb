/*
 * Applies contact damage for a monster projectile: pet shields are ignored, and on a Player hit
 * while AppData.bClearProc is false, the owner monster's fAtt is subtracted from the player's HP
 * and the hit animation plays.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using JsonFx.Json;

public class RedDragonFlameCtrl : MonsterBulletBaseCtrl
{
	public override void ActionBeforeDispose()
	{
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if( collision.CompareTag("PetsShield"))
		{
			return;
		}

		if (collision.CompareTag("Player") || collision.CompareTag("Wall") || collision.CompareTag("Stone"))
		{
			GameObject other = collision.gameObject;

			if (collision.CompareTag("Player") && !AppData.bClearProc)
			{
				PlayerCtrl.PlayerInfo info = other.GetComponent<PlayerCtrl>().info;
				info.fHP -= Owner.GetComponent<MonsterBase>().info.fAtt;
				other.GetComponent<PlayerCtrl>().HitAnim();
			}
		}
	}
}
