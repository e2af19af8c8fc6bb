/*
 * Drives one wind-cutter projectile: it spins its two sprites, pulses the glow's alpha and reacts
 * to what it touches. Hit points take skill damage, possibly critical, plus status effects. Walls
 * end the projectile, and stones end it only when they report so.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindCutterChild : SkillChildBase
{
    private Coroutine procGlow;
    private GameObject spr;
    private GameObject glow;

    /// <summary>
    /// spr is looked up on every call but glow only once, and any running glow coroutine is stopped
    /// first so that reuse from the pool does not stack pulses.
    /// </summary>
    public void Init()
    {
        spr = transform.Find("spr").gameObject;
        if( glow == null )
        {
            glow = transform.Find("spr (1)").gameObject;
        }
        
        if (procGlow != null)
        {
            StopCoroutine(procGlow);
        }
        procGlow = StartCoroutine(Glow());
    }

    IEnumerator Glow()
    {
        float timer = 0;

        float speed = 90;

        SpriteRenderer spr = glow.GetComponent<SpriteRenderer>();

        while (true)
        {
            // timer advances 90 per second and is read as degrees, so the absolute sine takes
            // alpha from 0 to 1 and back to 0 every 2 seconds.
            spr.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(timer * Mathf.Deg2Rad)));
            yield return null;
            timer += Time.deltaTime * speed;
        }
    }

    void Update()
    {
        // 7200 degrees per second is 20 full turns per second for both sprites.
        spr.transform.Rotate(0, 0, Time.deltaTime * 7200);
        glow.transform.Rotate(0, 0, Time.deltaTime * 7200);
    }


    IEnumerator RndDir()
    {
        WaitForSeconds wait = new WaitForSeconds(0.25f);
        while (true)
        {
            yield return wait;
            Vector2 v = Vector2.right;
            v = Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector2.right;
            GetComponent<LinearMovable>().velocity = v * 10;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // A critical hit multiplies the computed damage by 1.5, so 40 becomes 60, and the same
            // flag is passed on to ProcessHit.
            float dm = AppData.GetPlayerSkillDm(Ctrl.Player, Skill);
            bool isCri = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);
            if(isCri )
            {
                dm *= 1.5f;
            }
            // ActionBeforeDispose is handed to the hit point as a callback, so whether the
            // projectile ends on a hit is decided there, and status effects are applied afterwards
            // with the skill's type and step.
            collision.GetComponent<HitPoint>().ProcessHit(Ctrl.Player, dm, ActionBeforeDispose,isCri);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Ctrl.Player, Skill.eStatusAilmentsType, Skill.nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            //벽과 충돌 시 폭파
            ActionBeforeDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl state = collision.gameObject.GetComponent<StoneBaseCtrl>();
            // The stone decides whether this projectile ends, and its own state action runs in
            // either case.
            if( state.CheckBulletDispose() )
            {
                ActionBeforeDispose();
            }
            state.CheckStateAndAction();
        }
    }

}
