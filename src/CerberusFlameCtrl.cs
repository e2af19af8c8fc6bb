/*
 * Deals the owner's attack value to hit points inside the breath cone. A HitPoint entering this
 * trigger is hit only while it also touches the owner's breathArea polygon collider; shield and
 * player tags are ignored.
 */
using UnityEngine;

public class CerberusFlameCtrl : MonoBehaviour {
    public GameObject Owner;
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("PetsShield") || collision.CompareTag("Player"))
        {
            return;
        }
        if (collision.CompareTag("HitPoint"))
        {
            if (collision.IsTouching(Owner.transform.Find("breathArea").gameObject.GetComponent<PolygonCollider2D>()))
            {
                collision.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt, null);
            }
        }
    }
}
