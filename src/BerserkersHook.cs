/*
 * The berserker's hook weapon. When its trigger touches a hit point owned by an object tagged
 * Player, it takes the berserker's attack from the player's HP and plays the player's hit
 * animation. It then starts Hooking, which freezes the player and pins them to the hook for 0.28
 * seconds. After that it turns off its collider and calls the berserker's StopState. Init clears
 * the held targets and stops any pull; OnDisable unfreezes a player still held.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Tilemaps;

public class BerserkersHook : MonoBehaviour
{
    GameObject Ber = null;
    public GameObject Wall = null;
    public GameObject Player = null;

    Coroutine procHook = null;

	public void Init()
	{
        Player = null;
        Wall = null;
		if (procHook != null)
		{
            StopCoroutine(procHook);
		}
        procHook = null;
    }

	void OnTriggerEnter2D(Collider2D collision)
    {
		if (collision.CompareTag("HitPoint"))
		{
            GameObject obj = collision.gameObject.GetComponent<HitPoint>().Owner;
            if (obj.CompareTag("Player"))
            {
                // The berserker is taken as the hook's parent, so the hook must be its direct
                // child.
                GameObject ber = transform.parent.gameObject;
                var c = ber.GetComponent<BerserkerZombieCtrl>();
                Ber = ber;
                Player = obj;
                var p = obj.GetComponent<PlayerCtrl>().info;
                // Damage is subtracted straight from the player's info.fHP rather than going
                // through HitPoint.ProcessHit.
                p.fHP -= ber.GetComponent<MonsterBase>().info.fAtt;
                obj.GetComponent<PlayerCtrl>().HitAnim();
                if (procHook != null)
                {
                    Player.GetComponent<PlayerCtrl>().Freeze(false);
                    StopCoroutine(procHook);
                }
                else procHook = StartCoroutine(Hooking());
            }

		}
	}

    System.Collections.IEnumerator Move()
    {
        float timer = 0.0f;
        float mtimer = 0.28f;
        var pos_s = Ber.transform.position;
        var pos_e = Wall.transform.position;
        Vector3 dir = (pos_e - pos_s).normalized;
        float dist = Vector2.Distance(pos_s, pos_e);
        // The end point lies 65 percent of the way to the wall. For example, a wall 10 units away
        // gives an end point 6.5 units along.
        pos_e = pos_s + dir * dist * 0.65f;

        if (Ber != null)
        {
            while (timer < mtimer)
            {
                yield return null;
                timer += Time.deltaTime;
                Ber.transform.position = Vector3.Lerp(pos_s, pos_e, timer / mtimer);
            }
            Wall = null;
            Ber.GetComponent<BerserkerZombieCtrl>().StopState();
        }
        else yield return null;

        procHook = null;
    }

    System.Collections.IEnumerator Hooking()
    {
        float timer = 0.0f;
        float mtimer = 0.28f;

        if (Player != null)
        {
            Player.GetComponent<PlayerCtrl>().Freeze(true);
            while (timer < mtimer)
            {
                // Freeze is applied again every frame so it holds for the whole pull.
                Player.GetComponent<PlayerCtrl>().Freeze(true);
                yield return null;
                timer += Time.deltaTime;

                // The player is moved to the hook's current position each frame, so they follow
                // the hook as it moves.
                Player.transform.position = transform.position;
            }

            Player.GetComponent<PlayerCtrl>().Freeze(false);
            // The collider is turned off so the same throw cannot grab again.
            GetComponent<CircleCollider2D>().enabled = false;
            Player = null;
            Ber.GetComponent<BerserkerZombieCtrl>().StopState();
        }
        else yield return null;

        procHook = null;
    }

	private void OnDisable()
	{
		// A player still held when the hook is disabled would otherwise stay frozen.
		if(Player)
		{
            Player.GetComponent<PlayerCtrl>().Freeze(false);
        }
	}
}
