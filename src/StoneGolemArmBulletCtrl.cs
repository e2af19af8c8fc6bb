/*
 * Handles a stone golem arm projectile's collisions. Shields are ignored, and hit points take the
 * owner's attack value without freeing the projectile. Walls always free it. Stones free it only
 * when CheckBulletDispose agrees. Both walls and stones start the owner StoneGolemCtrl's Boom
 * coroutine at the projectile's current position.
 */
using UnityEngine;

public class StoneGolemArmBulletCtrl : MonsterBulletBaseCtrl
{
    Coroutine procBoom;

    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
            return;
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }
        else if (collision.CompareTag("Wall") || collision.CompareTag("Stone"))
        {
            if (collision.CompareTag("Stone"))
            {
                var cSC = collision.gameObject.GetComponent<StoneBaseCtrl>();

                if (cSC.CheckBulletDispose())
                {
                    ActionBeforeDispose();
                }

                cSC.CheckStateAndAction();

                // Boom is started by name on the owner, so it runs on the golem rather than on
                // this pooled object. It is skipped when there is no owner.
                if (Owner != null)
                    Owner.GetComponent<StoneGolemCtrl>().StartCoroutine("Boom", transform.position);
            }
            else if (collision.CompareTag("Wall"))
            {
                ActionBeforeDispose();

                if (Owner != null)
                    Owner.GetComponent<StoneGolemCtrl>().StartCoroutine("Boom", transform.position);
            }
        }
    }
}
