/*
 * Sets the parent's info.bDetected from a child trigger. When a HitPoint owned by a Player enters,
 * an Enemy-tagged parent is flagged. When one owned by an Enemy enters, a Player-tagged parent is
 * flagged. Exit clears the same flag in the same cases. The flag is a plain bool with no count, so
 * any single exit sets it false.
 */
using UnityEngine;

public class DetectCtrl : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("HitPoint"))
        {
            if (collision.gameObject.GetComponent<HitPoint>().Owner.CompareTag("Player"))
            {
                if(transform.parent.gameObject.CompareTag("Enemy"))
                {
                    // An Enemy-tagged parent without MonsterBase falls back to its PlayerCtrl for
                    // the flag.
                    if (transform.parent.gameObject.GetComponent<MonsterBase>())
                        transform.parent.gameObject.GetComponent<MonsterBase>().info.bDetected = true;
                    else
                        transform.parent.gameObject.GetComponent<PlayerCtrl>().info.bDetected = true;
                }
            }
            else
            {
                if (collision.gameObject.GetComponent<HitPoint>().Owner.CompareTag("Enemy"))
                {
                    if (transform.parent.gameObject.CompareTag("Player"))
                    {
                        transform.parent.gameObject.GetComponent<PlayerCtrl>().info.bDetected = true;
                    }
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // Mirrors OnTriggerEnter2D case for case, writing false instead of true.
            if (collision.gameObject.GetComponent<HitPoint>().Owner.CompareTag("Player"))
            {
                if (transform.parent.gameObject.CompareTag("Enemy"))
                {
                    if (transform.parent.gameObject.GetComponent<MonsterBase>())
                        transform.parent.gameObject.GetComponent<MonsterBase>().info.bDetected = false;
                    else
                        transform.parent.gameObject.GetComponent<PlayerCtrl>().info.bDetected = false;
                }
            }
            else
            {
                if (collision.gameObject.GetComponent<HitPoint>().Owner.CompareTag("Enemy"))
                {
                    if (transform.parent.gameObject.CompareTag("Player"))
                    {
                        transform.parent.gameObject.GetComponent<PlayerCtrl>().info.bDetected = false;
                    }
                }
            }
        }
    }
}
