/*
 * When its trigger touches an object tagged Player, subtracts a tenth of fMaxHP from the fHP of
 * the player info it reads and plays the hit animation.
 */
using UnityEngine;

public class GrimsSickleCtrl : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            GameObject g = collision.gameObject;
            PlayerCtrl.PlayerInfo info = g.GetComponent<PlayerCtrl>().info;
            info.fHP -= (g.GetComponent<PlayerCtrl>().info.fMaxHP / 10f);
            g.GetComponent<PlayerCtrl>().HitAnim();
        }
    }
}
