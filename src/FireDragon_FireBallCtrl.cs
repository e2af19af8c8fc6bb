/*
 * Fireball that passes its damage to hit points, and that returns itself to its owner pool on
 * walls and on stones that allow disposal. The spawner must set Player, owner and fRatio.
 */
using UnityEngine;

public class FireDragon_FireBallCtrl : MonoBehaviour {
	public float fRatio = 1.0f;

	public GameObject Player;

	public ObjectPool owner;

	public ParticleSystem Fire;
	// Update is called once per frame
	void Update () {
		var angle = transform.rotation.eulerAngles.z;
		// The particle start rotation follows 180 minus the z angle; at z = 90 it is 90 degrees,
		// which is π/2 radians.
		var angle2 = 180 - angle;
		var main = Fire.main;
		main.startRotation = new ParticleSystem.MinMaxCurve(angle2 * Mathf.Deg2Rad);

	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("HitPoint"))
		{
			if (Player == null)
				return;
			// Damage is the player's fAtt times fRatio, so 10 × 1.5 = 15; whether to free the ball
			// is left to ProcessHit through the callback.
			var att = (float)Player.GetComponent<PlayerCtrl>().info.fAtt  * fRatio;
			collision.GetComponent<HitPoint>().ProcessHit(Player, att, ActionBeforeDispose);
			return;
		} else if (collision.CompareTag("Stone"))
		{
			var stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
			if (stone.CheckBulletDispose())
			{
				ActionBeforeDispose();
			}
			stone.CheckStateAndAction();
			return;
		}
		else if(collision.CompareTag("Wall"))
		{
			ActionBeforeDispose();
		}
	}

	public void ActionBeforeDispose()
	{
		owner.Free(gameObject);
	}
}
