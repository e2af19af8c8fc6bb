/*
 * A pooled shot that returns itself to its pool after travelling 20 units from vStart, or on
 * touching a wall or the player. A player hit removes one HP and plays the hit animation, but only
 * outside the clear phase.
 */
using System.Collections;
using UnityEngine;

public class WallThronBullet : MonoBehaviour
{
    public ObjectPool pool;
    public Vector2 vStart;

    public void Init()
    {
        StartCoroutine(CheckDispose());
    }

    IEnumerator CheckDispose()
    {
        // The distance is checked only from the next frame on.
        do
            yield return null;
        while (Vector2.Distance(vStart, transform.position) < 20f);

        if (pool != null)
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
