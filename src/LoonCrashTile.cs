/*
 * Knocks a player back when their hit point enters this trigger, then holds them at a point behind
 * the entry spot while they stay inside; the enter handler sets vPrev and the stay handler keeps
 * reapplying it.
 */
using UnityEngine;

/// <summary>
/// Loon_Golem 패턴 1 용 발판곡괭이
/// </summary>
public class LoonCrashTile : MonoBehaviour
{
    Vector2 vPrev = Vector2.zero; // 이전위치를 기록할 변수

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            GameObject player = collision.gameObject.GetComponent<HitPoint>().Owner;
            if (player)
            {
                if (player.CompareTag("Player"))
                {
                    Vector2 nDir = player.GetComponent<PlayerCtrl>().info.vMoveDir.normalized;
                    player.GetComponent<Rigidbody2D>().AddForce(-nDir * 500.0f);
                    // The hold point is 1.5 units opposite the move direction, so a player at
                    // (2,0) walking right is held at (0.5,0); with no movement the direction is
                    // zero and they are held where they stand.
                    vPrev = (Vector2)player.transform.position - nDir * 1.5f;
                }
            }
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            GameObject player = collision.gameObject.GetComponent<HitPoint>().Owner;
            if (player)
            {
                if (player.CompareTag("Player"))
                {
                    player.transform.position = vPrev;
                }
            }
        }
    }
}
