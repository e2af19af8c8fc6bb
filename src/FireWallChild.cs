/*
 * Makes a fire patch that burns one target at a time. The first HitPoint to enter takes half
 * damage and ailments. A burn coroutine then deals full damage every 0.5 s for 5 s, as long as
 * that target is active and inside this patch. Stones that enter get their state check.
 */
using System.Collections;
using UnityEngine;

public class FireWallChild : SkillChildBase
{
    /// <summary>
    /// Non-null while a burn runs; any other HitPoint entering during that time gets no hit.
    /// </summary>
    Coroutine procHit;
    private void OnDisable()
    {
        // Disabling stops running coroutines, so the burn slot is free again.
        procHit = null;
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            if (procHit == null)
            {
                float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
                bool crit = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
                if (crit)
                {
                    dm = dm * 1.5f;
                }
                collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm * 0.5f, null, crit);
                collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);

                procHit = StartCoroutine(CheckOnFire(collision.GetComponent<HitPoint>().Owner, collision.GetComponent<HitPoint>()));
            }
        }
        else if (collision.CompareTag("Stone"))
        {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
    }
    IEnumerator CheckOnFire(GameObject _target, HitPoint _hitpoint)
    {
        float timer = 0f;
        float mtimer = 5f;
        float step = 0.5f;

        WaitForSeconds wait = new WaitForSeconds(step);

        CircleCollider2D col = gameObject.GetComponent<CircleCollider2D>();
        while (timer < mtimer)
        {
            yield return wait;
            // Ten ticks over 5 s. A tick is skipped, not ended, when the target has stepped out.
            timer += step;
            // Only the target's centre point is tested, so a target that overlaps the edge with
            // its centre outside takes no tick.
            if (_target.activeSelf && col.OverlapPoint(_target.transform.position))
            {
                float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
                bool crit = AppData.IsPlayerCriticalAttack(_hitpoint.Owner, Ctrl.Player);
                if (crit)
                {
                    dm = dm * 1.5f;
                }
                _hitpoint.ProcessHit(Ctrl.Player, dm, null, false);
                _hitpoint.ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
            }
        }

        procHit = null;
    }
}
