/*
 * Drives WaterSpirit's water jet. Each frame it casts a ray along the parent's right direction and
 * stretches itself to the first wall, stone or enemy it finds. On contact with a hit point, it
 * deals damage using the parent WaterSpirit's player, damage and status settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaterPump : MonoBehaviour
{
    private Coroutine procC = null;
    public void Init()
    {
        // Stopping the previous loop first means repeated Init calls never leave two Check loops
        // running.
        if (procC != null)
            StopCoroutine(procC);
        procC = StartCoroutine(Check());
    }

    private IEnumerator Check()
    {
        while (true)
        {
            yield return null;
            // Only the first wall, stone or enemy entry in the returned array is used. If none
            // lies within 100 units, the default hit tests false and the scale keeps its last
            // value.
            RaycastHit2D hit = new List<RaycastHit2D>(Physics2D.RaycastAll(transform.position, transform.parent.right, 100f)).Find(obj => obj.collider.gameObject.CompareTag("Wall") || obj.collider.gameObject.CompareTag("Stone") || obj.collider.gameObject.CompareTag("Enemy"));
            if(hit)
            {
                // Example: a wall 30 units away gives an x scale of 2 and a particle start speed
                // of 30.
                transform.localScale = new Vector3(hit.distance / 15f, 1, 1);
                transform.GetChild(0).gameObject.GetComponent<ParticleSystem>().startSpeed = hit.distance;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // Skill DM
            SkillCtrl skillCtrl = transform.parent.gameObject.GetComponent<WaterSpirit>().Ctrl;
            float dm = AppData.GetPlayerSkillDm(skillCtrl.Player, transform.parent.gameObject.GetComponent<WaterSpirit>());
            bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, skillCtrl.Player);
            if (bCritical)
            {
                dm *= 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(skillCtrl.Player, dm, null, bCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(skillCtrl.Player, transform.parent.gameObject.GetComponent<WaterSpirit>().eStatusAilmentsType, transform.parent.gameObject.GetComponent<WaterSpirit>().nStep);
        }
        else if (collision.CompareTag("Stone"))
        {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
    }
}
