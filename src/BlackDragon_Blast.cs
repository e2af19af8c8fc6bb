/*
 * A damage trigger that passes its owner's fAtt to any hit point with no dispose callback, so it
 * stays active after hitting. It ignores pet shields and makes stones run CheckStateAndAction.
 */
using UnityEngine;

public class BlackDragon_Blast : MonoBehaviour
{
    public GameObject Owner;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield"))
        {
        }
        else if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(
                Owner,
                Owner.GetComponent<MonsterBase>().info.fAtt,
                null);
        }
        else if (collision.CompareTag("Stone"))
        {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
    }
}
