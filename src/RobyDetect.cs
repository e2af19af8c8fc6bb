/*
 * Acts as a trigger sensor for the parent's AutoPlayerInRoby. When a collider tagged "RobyMob"
 * enters or stays in range, it casts a ray from the sensor to that mob. The parent's Target
 * becomes the mob only if no hit along the ray is tagged "RobyStone", so stones block line of
 * sight.
 */
using UnityEngine;

public class RobyDetect : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("RobyMob"))
        {
            GameObject target = collision.gameObject;
            AutoPlayerInRoby rp = transform.parent.gameObject.GetComponent<AutoPlayerInRoby>();
            float distance = Vector2.Distance(transform.position, target.transform.position);
            Vector2 direction = (target.transform.position - transform.position).normalized;
            // RaycastAll covers exactly the sensor-to-mob distance, so colliders beyond the mob
            // are not counted.
            var results = new System.Collections.Generic.List<RaycastHit2D>(Physics2D.RaycastAll(transform.position, direction, distance));
            var res = results.FindAll(col => col.collider.CompareTag("RobyStone"));
            if (res.Count == 0)
            {
                //detect!
                rp.Target = target;
            }
            else
            {
                // On entry, a blocked mob clears Target, even if Target already held a different
                // mob.
                rp.Target = null;
            }
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("RobyMob"))
        {
            GameObject target = collision.gameObject;
            AutoPlayerInRoby rp = transform.parent.gameObject.GetComponent<AutoPlayerInRoby>();
            // While a mob stays in range, the check runs only when no target is held, so an
            // existing target is not replaced by another mob.
            if (rp.Target == null)
            {
                float distance = Vector2.Distance(transform.position, target.transform.position);
                Vector2 direction = (target.transform.position - transform.position).normalized;
                var results = new System.Collections.Generic.List<RaycastHit2D>(Physics2D.RaycastAll(transform.position, direction, distance));
                var res = results.FindAll(col => col.collider.CompareTag("RobyStone"));
                if (res.Count == 0 && rp.Target == null)
                {
                    //detect!
                    rp.Target = target;
                }
                else
                {
                    rp.Target = null;
                }
            }
        }
    }
}
