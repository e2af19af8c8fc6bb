/*
 * Throws a spinning blade that flies out, pauses and comes back to the player. Fire launches it at
 * 10 times the aim vector and starts the glow, sound and tracking coroutines. CheckReturn waits
 * until the blade is 6.5 units away, WaitMin then holds it still for 0.25 s, and Ret sets bRet and
 * steers it toward the player each frame. CheckDisposePoint disposes the blade once bRet is set
 * and it is within 0.1 units of the player. The SkillDispose override also stops the repeating
 * sound.
 */
using UnityEngine;
using System.Collections;

public class WindBlade : SkillBaseCtrl
{
    /// <summary>
    /// This is set only once Ret starts. CheckDisposePoint relies on it so the blade is not
    /// disposed right at launch, while it is still next to the player.
    /// </summary>
    private bool bRet = false;
    private Coroutine procGlow = null;
    private Coroutine procSound = null;

    private GameObject glow = null;

    public override void Fire()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = pc.info.vMoveDir;
        vSkillFireDir = pc.GetSkillDir(vSkillFireDir);
        pc.info.vDir = vSkillFireDir;
        pc.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 10f;
        {
            PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
            info.nMP -= nCost;
        }
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        // Reset on every fire so that a reused blade does not keep a true value from its previous
        // flight.
        bRet = false;
        glow = transform.Find("spr (1)").gameObject;

        // Stopping the old glow loop keeps a second loop from driving the same sprite when Fire
        // runs again.
        if (procGlow != null)
            StopCoroutine(procGlow);
        procGlow = StartCoroutine(Glow());

        StartCoroutine(CheckReturn());
        StartCoroutine(CheckDisposePoint());
        procSound = StartCoroutine(PlaySoundARound());
    }

    private IEnumerator Glow()
    {
        float timer = 0f;
        float speed = 90f;
        SpriteRenderer spr = glow.GetComponent<SpriteRenderer>();
        while (true)
        {
            // timer grows by 90 per second and the absolute sine repeats every 180, so the glow
            // pulses once every 2 s.
            spr.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(timer * Mathf.Deg2Rad)));
            yield return null;
            timer += Time.deltaTime * speed;
        }
    }

    private void Update()
    {
        // 3600 degrees per second is ten full turns each second.
        transform.Rotate(0, 0, Time.deltaTime * 3600f);
    }

    private IEnumerator PlaySoundARound()
    {
        while(true)
        {
            yield return new WaitForSeconds(0.1f);
            SoundManager.Instance.Play("sfx_skill_wind_blade_01");
        }
    }

    private IEnumerator CheckReturn()
    {
        do
        {
            yield return null;
        } while (Vector2.Distance(Player.transform.position, transform.position) < 6.5f);
        StartCoroutine(WaitMin());
    }

    private IEnumerator WaitMin()
    {
        float timer = 0;
        float mtimer = 0.25f;
        Vector3 cur = transform.position;
        while(timer < mtimer)
        {
            // The velocity and position are reset on every frame of the pause, so the blade stays
            // exactly where it reached 6.5 units.
            GetComponent<LinearMovable>().velocity = Vector2.zero;
            transform.position = cur;
            yield return null;
            timer += Time.deltaTime;
        }
        StartCoroutine(Ret());
    }
    private IEnumerator Ret()
    {
        bRet = true;
        while (true)
        {
            yield return null;
            Vector2 dir = (Player.transform.position - transform.position).normalized;
            GetComponent<LinearMovable>().velocity = dir * 10f;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            // Skill DM
            float dm = AppData.GetPlayerSkillDm(this.Player, this);
            bool bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, this.Player);
            if (bCritical)
            {
                dm *= 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(this.Player, dm, null, bCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(this.Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Stone"))
        {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        do
        {
            yield return null;
        } while (!bRet || Vector2.Distance(Player.transform.position, transform.position) > 0.1f);
        SkillDispose();
    }

    public override void SkillDispose()
    {
        base.SkillDispose();
        StopCoroutine(procSound);
    }
}
