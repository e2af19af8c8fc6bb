/*
 * A pooled monster bullet that frees itself back to its pool after five seconds or when it touches
 * a pet shield. On a hit point it hands damage and its own disposal callback to ProcessHit. On
 * walls and stones it bounces: it turns to the reflected heading and moves along it at speed 4.5.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class BalrogHBulletCtrl : MonsterBulletBaseCtrl
{	
    Coroutine procTimer = null;

    public void Init()
    {
        // Stopping any earlier timer lets a reused bullet restart its five-second life instead of
        // running two timers at once.
        if (procTimer != null)
        {
            StopCoroutine(procTimer);
        }
        procTimer = StartCoroutine(Timer());
    }

    System.Collections.IEnumerator Timer()
    {
        yield return new WaitForSeconds(5.0f);
        // The handle is cleared before freeing, so a later Init does not try to stop a coroutine
        // that has already ended.
        procTimer = null;
        ActionBeforeDispose();
    }

    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

	void OnTriggerEnter2D(Collider2D collision)
    {
        
        if (collision.CompareTag("PetsShield"))
        {
            ActionBeforeDispose();
        }
		else if (collision.CompareTag("HitPoint"))
		{
            collision.GetComponent<HitPoint>().ProcessHit(
                Owner, 
                Owner.GetComponent<MonsterBase>().info.fAtt, 
                ActionBeforeDispose);
        }
        else if (collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            // This direction runs from the bullet toward the collider's centre, not along the
            // bullet's velocity.
            Vector2 dir = (collision.gameObject.transform.position - transform.position).normalized;
            Vector2 normal = AppData.GetNormal2D_AtoB(collision.transform.position, transform.position);
            Vector2 reflectVec = Vector2.Reflect(dir, normal);          // (방향, 부딪힌 지점,법선벡터) 방향을 반사하기 위한 리플렉션함수 입니다.
            // Vector2.Angle only gives 0 to 180, so a downward vector is mapped to 360 minus that
            // angle. For example, reflectVec (0,-1) gives an angle of 90 and a rot_z of 270.
            float rot_z = reflectVec.y < 0 ? 360 - Vector2.Angle(Vector2.right, reflectVec) : Vector2.Angle(Vector2.right, reflectVec);
            transform.rotation = Quaternion.Euler(0, 0, rot_z);
            GetComponent<LinearMovable>().velocity = reflectVec * 4.5f;
        }
	}
}
