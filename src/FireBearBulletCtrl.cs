/*
 * A pooled bullet that bounces off shields, the player's hit point, stones and walls instead of
 * vanishing. Each call to Check reflects a direction, then sets a new rotation and LinearMovable
 * velocity and counts one bounce. After five bounces, the next contact frees the bullet to the
 * pool.
 */
using UnityEngine;

public class FireBearBulletCtrl : MonsterBulletBaseCtrl {
    /// <summary>
    /// nBound is reset each time the pool activates the bullet, so a reused instance starts at zero.
    /// </summary>
    private int nBound = 0;
    private void OnEnable()
    {
        nBound = 0;
    }
    public override void ActionBeforeDispose()
    {
        // Frees only once the bounce count passes 4, so a call before five bounces does nothing.
        if(nBound > 4)
            Pool.Free(this.gameObject);
    }
    public void Check(Vector3 _who)
    {
        if (nBound > 4)
        {
            ActionBeforeDispose();
            return;
        }
        // The starting direction points from the bullet toward the world origin, not along its
        // velocity. It is then reflected about the normal AppData computes from the bullet to the
        // contact's position.
        Vector2 vReverseDir = (Vector2)(Vector3.zero - transform.position).normalized;
        Vector2 vNormal = AppData.GetNormal2D_AtoB(transform.position, _who);
        vReverseDir = Vector2.Reflect(vReverseDir, vNormal);
        // Vector2.Angle only returns 0 to 180 degrees, so directions below the x axis are mirrored
        // to get a full 0 to 360 angle. For example, (0,-1) gives 90, which becomes 270.
        float fAngle
        = (vReverseDir.y < 0)
        ? 360 - Vector2.Angle(Vector2.right, vReverseDir)
        : Vector2.Angle(Vector2.right, vReverseDir);
        transform.rotation = Quaternion.Euler(0,0,fAngle);
        GetComponent<LinearMovable>().velocity = vReverseDir * 5.04f;
        nBound++;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            Check(collision.transform.position);
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
            if(collision.GetComponent<HitPoint>().Owner.CompareTag("Player"))
                Check(collision.transform.position);
        }
        else if (collision.CompareTag("Stone"))
        {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
            Check(collision.transform.position);
        }
        else if (collision.CompareTag("Wall"))
        {
            Check(collision.transform.position);
        }
    }

}
