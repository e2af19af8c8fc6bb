/*
 * A pooled bullet that frees itself once it is 20 units from vStart, or at once when it touches
 * the player or a wall. Touching the player also costs one HP unless AppData.bClearProc is set.
 * The caller assigns pool and vStart before calling Init.
 */
using System.Collections;
using UnityEngine;

public class TerratBullet : MonoBehaviour
{
    public ObjectPool pool;
    public Vector2 vStart;

    public void Init() 
    {
        StartCoroutine(CheckDispose());
    }

    IEnumerator CheckDispose() 
    {
        // The do-while waits at least one frame before it measures distance.
        do
            yield return null;
        while (Vector2.Distance(vStart, transform.position) < 20f);

        if(pool != null)
            pool.Free(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        GameObject obj = collision.gameObject;
        bool bHit = false;

        if (collision.CompareTag("Player"))
        {
            if (AppData.bClearProc == false)
            {
                var info = obj.GetComponent<PlayerCtrl>().info;
                info.fHP -= 1f;
                obj.GetComponent<PlayerCtrl>().HitAnim();
            }

            bHit = true;
        }
        else if (collision.CompareTag("Wall"))
        {
            bHit = true;
        }

        if (pool != null && bHit)
            pool.Free(gameObject);
    }
}
