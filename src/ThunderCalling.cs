/*
 * Area skill centred on the caster. Fire turns the player to its move direction, charges MP and
 * locks the caster's movement. Every 0.3 s it moves the Thunder child to a random point near the
 * skill and sparks it, and it disposes itself after three seconds.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

public class ThunderCalling : SkillBaseCtrl
{
	public override void Fire()
	{
		PlayerCtrl _ctrl = Player.GetComponent<PlayerCtrl>();

		vSkillFireDir = _ctrl.info.vMoveDir;

		_ctrl.CalcRotationFromVector(vSkillFireDir);

		transform.position = Player.transform.position;
		transform.rotation = GetSkillRotation();

		// The child is hidden here and made visible again only when Calling starts.
		transform.GetChild(0).gameObject.SetActive(false);

		PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
		info.nMP = (ObscuredInt)((int)info.nMP - nCost);
		Player.GetComponent<PlayerCtrl>().info.bAtt = (ObscuredBool)false;

		StartCoroutine(Calling());
		StartCoroutine(CheckDisposePoint());
	}

	IEnumerator Calling()
	{
		WaitForSeconds wait = new WaitForSeconds(0.3f);

		transform.GetChild(0).gameObject.SetActive(true);

		while (true)
		{
			// The first strike lands after 0.3 s, so about ten strikes fit in the three-second
			// life.
			yield return wait;

			// Offsets are drawn per axis, so a centre of (2,3) gives x in -5..9 and y in -4..10.
			Vector2 vt = new Vector2(transform.position.x + Random.Range(-7f, 7f), transform.position.y + Random.Range(-7f, 7f));

			transform.GetChild(0).position = vt;
			transform.GetChild(0).gameObject.GetComponent<Thunder>().Spark();
		}
	}

	public override IEnumerator CheckDisposePoint()
	{
		WaitForSeconds wait = new WaitForSeconds(3.0f);

		// Locks the caster's movement as the three-second wait starts.
		Player.GetComponent<PlayerCtrl>().info.bMove = (ObscuredBool)false;

		yield return wait;

		SkillDispose();
	}
}
