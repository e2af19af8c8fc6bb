/*
 * Handles a pooled projectile that returns itself to the pool after 5 s. On hitting a HitPoint, a
 * Wall or a Stone, it heads off in a random direction at 4.5 units/s.
 */
using UnityEngine;
using System.Collections;

public class GrimGhostParCtrl : MonsterBulletBaseCtrl
{
    Coroutine procHide;

    public override void ActionBeforeDispose( )
    {
        Pool.Free( gameObject );
    }

    /// <summary>
    /// Restarts the 5 s lifetime each time a pooled instance is reused.
    /// </summary>
    public void Init( )
    {
        if( procHide != null )
        {
            StopCoroutine( procHide );
        }

        procHide = StartCoroutine( Hide( ) );
    }

    IEnumerator Hide( )
    {
        yield return new WaitForSeconds( 5.0f );

        ActionBeforeDispose( );
    }

    private void OnTriggerEnter2D( Collider2D collision )
    {
        if( !collision.CompareTag( "PetsShield" ) )
        {
            if( collision.CompareTag( "HitPoint" ) )
            {
                // The damage comes from the owner's info.fAtt, and the callback given to
                // ProcessHit sends the projectile off in a random new direction.
                collision.GetComponent<HitPoint>( ).ProcessHit(
                    Owner, ( float )Owner.GetComponent<MonsterBase>( ).info.fAtt, () => {
                        GetComponent<LinearMovable>( ).velocity =
                        ( Vector2 )( Quaternion.Euler( 0, 0, UnityEngine.Random.Range( 0f, 360f ) ) * ( Vector3 )Vector2.right ).normalized
                        * 4.5f;
                    } );
            }

            else if( collision.CompareTag( "Wall" ) || collision.CompareTag( "Stone" ) )
            {
                // Walls and stones deflect it to a uniformly random heading instead of reflecting
                // it.
                GetComponent<LinearMovable>( ).velocity =
                    ( Vector2 )( Quaternion.Euler( 0, 0, UnityEngine.Random.Range( 0f, 360f ) ) * ( Vector3 )Vector2.right ).normalized
                    * 4.5f;
            }
        }
    }
}
