/*
 * Runs one delayed fire explosion. A target area fades in over 1 s with the collider off. The
 * explosion sprite then plays with a sound, and the collider is on for only 0.05 s, so each target
 * overlapping then is hit once. After the clip ends, the child hands itself back through
 * ActionBeforeDispose. Init starts the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireExplosionChild : SkillChildBase
{
    Coroutine procCheck;
    public void Init()
    {
        StartCoroutine(Anim());
    }
    IEnumerator Anim()
    {
        float timer = 0f;
        float mtimer = 1f;

        CircleCollider2D cold = gameObject.GetComponent<CircleCollider2D>();

        SpriteRenderer spr = transform.Find("area").gameObject.GetComponent<SpriteRenderer>();
        Color start = new Color(1f, 1f, 1f, 0f);
        Color end = new Color(1f, 1f, 1f, 0.4f);
        cold.enabled = false;
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;

            spr.color = Color.Lerp(start, end, timer / mtimer);
        }
        spr.color = end;
        GameObject par = transform.Find("spr").gameObject;
        par.SetActive(true);

        SoundManager.Instance.Play("sfx_skill_fire_explosion_01");

        // This is the clip time left after the 0.5 s wait below. A 1.2 s clip leaves 0.7 s, so the
        // child lives about 2.2 s.
        float dur = par.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length - 0.5f;

        procCheck = StartCoroutine(CheckOnce(cold));
        yield return new WaitForSeconds(0.5f);
        // The area marker disappears 0.5 s into the blast.
        spr.color = start;
        yield return new WaitForSeconds(dur);
        spr.color = start;
        par.SetActive(false);
        ActionBeforeDispose();
    }
    IEnumerator CheckOnce(CircleCollider2D cold)
    {
        cold.enabled = true;
        yield return new WaitForSeconds(0.05f);
        cold.enabled = false;

        procCheck = null;
    }
    /// <summary>
    /// HitPoints take skill damage (1.5x on a critical) and ailments. Walls do nothing, and stones
    /// get their state check.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool crit = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            if (crit)
            {
                dm = dm * 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, null, crit);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if (collision.CompareTag("Wall"))
        {

        }
        else if (collision.CompareTag("Stone"))
        {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
    }
}
