using UnityEngine;

public class SkullOrv : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Damage does not free the orb; it can keep hitting.
        if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }

        if (collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            // Walls and stones only free the orb once it is within 0.2 units of their pivot, not
            // on first overlap.
            if (Vector2.Distance(transform.position, collision.transform.position) <= 0.2f)
            {
                ActionBeforeDispose();
            }
        }
    }
}
