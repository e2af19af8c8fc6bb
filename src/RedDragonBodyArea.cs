using UnityEngine;

/// <summary>
/// Trigger zone on the boss body that shoves a player back and then holds them at a point outside
/// it.
/// </summary>
public class RedDragonBodyArea : MonoBehaviour
{
    private Vector2 vPrev = Vector2.zero;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            GameObject pTarget = collision.gameObject.GetComponent<HitPoint>().Owner;
            if (pTarget && pTarget.CompareTag("Player"))
            {
                // Push against the player's own move direction (or away from the body when the
                // player is standing still), and record a point 2.5 units back along that direction.
                Vector2 vOut = pTarget.GetComponent<PlayerCtrl>().info.vMoveDir.normalized;
                if (vOut == Vector2.zero)
                    vOut = ((Vector2)(transform.position - pTarget.transform.position)).normalized;
                pTarget.GetComponent<Rigidbody2D>().AddForce(-vOut * 500.0f);
                vPrev = pTarget.transform.position - ((Vector3)vOut) * 2.5f;
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            GameObject pTarget = collision.gameObject.GetComponent<HitPoint>().Owner;
            if (pTarget && pTarget.CompareTag("Player"))
            {
                // While the overlap lasts the player is snapped to the point recorded on entry, so
                // they cannot walk deeper into the body.
                pTarget.transform.position = vPrev;
            }
        }
    }
}
