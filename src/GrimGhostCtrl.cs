/*
 * Drives a pooled projectile that flies from where it was placed back to its Owner while turning
 * to face it. It deals a hit to HitPoint colliders on the way and returns to its pool when it
 * touches a GrimReaperCtrl enemy.
 */
using UnityEngine;
using System.Collections;

public class GrimGhostCtrl : MonsterBulletBaseCtrl
{
    Coroutine procChaser;
    Vector3 vOri = Vector3.zero;

    /// <summary>
    /// Stops the chase before freeing, so a pooled object that is reused does not keep running an
    /// old chaser.
    /// </summary>
    public override void ActionBeforeDispose( )
    {
        if( procChaser != null )
        {
            StopCoroutine( procChaser );
        }

        procChaser = null;
        Pool.Free( gameObject );
    }

    /// <summary>
    /// Call this after positioning, since it records the start point. Any earlier chaser is
    /// stopped, so reuse never runs two at once.
    /// </summary>
    public void Init( )
    {
        vOri = this.transform.position;

        if( procChaser != null )
        {
            StopCoroutine( procChaser );
        }

        procChaser = StartCoroutine( Chaser( ) );
    }

    IEnumerator Chaser( )
    {
        float timer = 0;
        float totDist = Vector2.Distance( Owner.transform.position, this.transform.position );
        // The flight time is the distance divided by 3.5, giving about 3.5 units/s: a ghost 7
        // units away takes 2 s. Lerp clamps t at 1, so the ghost then stays on the moving owner.
        float mtimer = totDist / 3.5f;

        while( true )
        {
            yield return null;
            timer += Time.deltaTime;

            Vector2 dir = ( Owner.transform.position - transform.position ).normalized;
            float deg =
                dir.y < 0 ?
                360 - Vector2.Angle( Vector2.right, dir ) :
                Vector2.Angle( Vector2.right, dir );

            transform.position = Vector3.Lerp( vOri, Owner.transform.position, timer / mtimer );
            transform.rotation = Quaternion.Euler( 0, 0, deg );
        }
    }

    /// <summary>
    /// Colliders tagged PetsShield are ignored completely.
    /// </summary>
    private void OnTriggerEnter2D( Collider2D collision )
    {
        if( !collision.CompareTag( "PetsShield" ) )
        {
            if( collision.CompareTag( "HitPoint" ) )
            {
                collision.GetComponent<HitPoint>( ).ProcessHit( Owner, 1.0f );
            }

            else if( collision.CompareTag( "Enemy" ) && collision.gameObject.GetComponent<GrimReaperCtrl>( ) )
            {
                ActionBeforeDispose( );
            }
        }
    }
}
