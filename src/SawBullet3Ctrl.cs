using UnityEngine;

/// <summary>
/// The saw's thrown dynamite (SawCtrl.MoveBeforeDoubleAtt): while it flies across the field the
/// saw's SecondAttack fires bullets up and down from its "fire" child, until a wall or the edge of
/// the camera takes it back to its pool.
/// </summary>
public class SawBullet3Ctrl : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(this.gameObject);
    }

    public void Init(GameObject _owner)
    {
        Owner = _owner;
        // SecondAtt keeps firing while this object, slot 0 of its pool, stays active.
        _owner.GetComponent<SawCtrl>().SecondAttack();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // It hurts the player and flies on, so the volley keeps crossing the field.
            collision.GetComponent<HitPoint>().ProcessHit(Owner, Owner.GetComponent<MonsterBase>().info.fAtt);
        }
        else if (collision.CompareTag("Stone"))
        {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("MainCamera"))
        {
            ActionBeforeDispose();
        }
    }
}
