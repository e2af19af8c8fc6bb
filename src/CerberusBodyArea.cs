using UnityEngine;

/// <summary>
/// Body zone that shoves the player back out and pins them at a point behind their movement
/// direction.
/// </summary>
public class CerberusBodyArea : MonoBehaviour
{
    #region Unity_Callback
    private Vector2 vPrev = Vector2.zero;
    void OnTriggerEnter2D(Collider2D collision)
    {
        if( collision.CompareTag("HitPoint") )
        {
            GameObject _owner = collision.gameObject.GetComponent<HitPoint>().Owner;
            if( _owner && _owner.CompareTag( "Player" ) )
            {
                // With no movement, dir points from the player toward the zone, so the force and
                // vPrev lead back out of the zone.
                Vector2 dir = _owner.GetComponent<PlayerCtrl>().info.vMoveDir.normalized;
                if (dir == Vector2.zero)
                    dir = ((Vector2)transform.position - (Vector2)_owner.transform.position).normalized;
                _owner.GetComponent<Rigidbody2D>().AddForce( -dir * 500.0f);
                // Stores a point 2 units back along the player's movement; OnTriggerStay2D keeps
                // setting the player there while they overlap, moving it further out if still inside.
                vPrev = (Vector2)_owner.transform.position - dir * 2.0f;
            }
                
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            GameObject _owner = collision.gameObject.GetComponent<HitPoint>().Owner;
            if (_owner && _owner.CompareTag("Player"))
            {
                Vector2 pos = _owner.transform.position;
                if (pos == vPrev)
                    vPrev += (pos - (Vector2)transform.position).normalized * 2.0f;
                _owner.transform.position = vPrev;
            }
            
        }
    }
    #endregion
}
