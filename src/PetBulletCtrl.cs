/*
 * Pooled pet projectile: on trigger contact it damages hit points, lets stones decide whether it
 * survives, and returns itself to its pool on walls.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PetBulletCtrl : MonoBehaviour
{
    public GameObject Player;        // 플레이어
    public float fRatio = 1f;       // 펫 피해 우너본
    public ObjectPool owner;

    public float fAddRatio;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            if (Player == null)
                return;

            // Damage scales the player's attack by fRatio and then by fAddRatio, e.g. attack 100,
            // fRatio 1 and fAddRatio 0.5 give 150.
            float fResult = (float)Player.GetComponent<PlayerCtrl>().info.fAtt * fRatio;
            fResult *= 1f + fAddRatio;
            collision.GetComponent<HitPoint>().ProcessHit(Player, fResult, () => ActionBeforeDispose(), false);
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl ctrl = collision.gameObject.GetComponent<StoneBaseCtrl>();
            // The stone's state action runs whether or not the bullet is freed.
            if (ctrl.CheckBulletDispose())
                ActionBeforeDispose();

            ctrl.CheckStateAndAction();
        }
        else if (collision.CompareTag("Wall"))
        {
            ActionBeforeDispose();
        }
    }

    public void ActionBeforeDispose()
    {
        owner.Free(gameObject);
    }
}
