/*
 * Fires a straight electric beam from the player's third magic circle. Fire turns the collider
 * off, pays MP and starts three coroutines that run side by side. Anim aims the player, sets up
 * the circle, plays the beam and turns the collider on about 0.31 s in. Check keeps the beam on
 * the circle and trims its length to the first wall or stone along the ray. CheckDisposePoint
 * turns the collider off and disposes after 1 s. HitPoints that touch the beam take damage and
 * status ailments, and stones get their state check.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ElectricBlast : SkillBaseCtrl
{
    
    public override void Fire()
    {
        gameObject.GetComponent<BoxCollider2D>().enabled = false;
        StartCoroutine(Anim());

        PlayerCtrl.PlayerInfo pinfo = Player.GetComponent<PlayerCtrl>().info;
        pinfo.nMP = pinfo.nMP - nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(Check());
        StartCoroutine(CheckDisposePoint());
    }

    /// <summary>
    /// Pins the spark sprite to the main camera every frame at a fixed 24 by 14 scale and never
    /// ends on its own.
    /// </summary>
    IEnumerator NoneChange()
    {
        GameObject spark = transform.Find("spark").gameObject;

        while(true)
        {
            Vector2 camPos = Camera.main.transform.position;
            spark.transform.position = camPos;
            spark.transform.rotation = Camera.main.transform.rotation;

            spark.transform.localScale = new Vector3(24f, 14f, 1f);
            yield return null;
        }
    }
    /// <summary>
    /// After 0.525 s the spark's alpha follows |sin| at 1800 degrees per second for 0.1 s. It rises
    /// from 0 to 1 at about 0.05 s, falls back, and is then forced to 0.
    /// </summary>
    IEnumerator Spark()
    {
        GameObject spark = transform.Find("spark").gameObject;
        SpriteRenderer spr = spark.GetComponent<SpriteRenderer>();

        yield return new WaitForSeconds(0.525f);

        float timer = 0f;
        float mtimer = 0.1f;
        float speed = 180f / mtimer;
        float deg = 0f;
        spr.color = new Color(1f, 1f, 1f, 0f);
        while (timer < mtimer)
        {
            spr.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
            yield return null;
            timer += Time.deltaTime;
            deg += Time.deltaTime * speed;
        }
        spr.color = new Color(1f, 1f, 1f, 0f);
    }

    IEnumerator Anim()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();

        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);

        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);

        // MagicCircles must have an index 2. Its scale and timers are changed for this skill and
        // set back at the end of Anim.
        ctrl.MagicCircles[2].SetActive(true);
        ctrl.MagicCircles[2].transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().fMaxTimer_2 = 1f;
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().fStopTime = 0.15f;
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().Fire();

        transform.position = ctrl.MagicCircles[2].transform.position;
        transform.rotation = GetSkillRotation();

        transform.Find("spr").gameObject.GetComponent<Animator>().StopPlayback();
        yield return new WaitForSeconds(0.1f);

        transform.Find("spr").gameObject.GetComponent<Animator>().Play("ElectBlast");
        // Adding 0.1 s and 0.21 s, damage starts only once the blast animation is under way.
        yield return new WaitForSeconds(0.21f);

        SoundManager.Instance.Play("sfx_skill_electric_blast_01");

        gameObject.GetComponent<BoxCollider2D>().enabled = true;

        // This brings Anim to 1.1 s in total, which runs past CheckDisposePoint's 1 s.
        yield return new WaitForSeconds(0.79f);

        ctrl.MagicCircles[2].transform.localScale = new Vector3(1f, 1f, 1f);
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().fMaxTimer_2 = 0.5f;
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().fStopTime = 0f;
        ctrl.MagicCircles[2].SetActive(false);
    }

    IEnumerator Check()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();

        while (true)
        {
            transform.position = ctrl.MagicCircles[2].transform.position;
            // Set again every frame so the player keeps facing the beam direction while it lasts.
            ctrl.info.vDir = vSkillFireDir;
            yield return null;

            // The cast runs after the yield, once the new position is in place.
            RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, vSkillFireDir, 100f);
            // When nothing matches, Find returns a default hit that converts to false, so the
            // scale stays unchanged.
            RaycastHit2D findHit = new List<RaycastHit2D>(hit).Find(delegate (RaycastHit2D obj)
            {
                return obj.collider.gameObject.CompareTag("Wall") || obj.collider.gameObject.CompareTag("Stone");
            });

            if (findHit)
            {
                // Distance divided by 6 becomes the x scale: a wall 12 units away gives a scale of
                // 2.
                float dist = findHit.distance / 6f;
                transform.localScale = new Vector3(dist, 1, 1);
            }
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("HitPoint"))
        {
            // Damage comes from this skill's own settings, raised 1.5x on a critical.
            float dm = AppData.GetPlayerSkillDm(Player, this);
            bool crit = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if (crit)
            {
                dm = dm * 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, null, crit);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Stone"))
        {
            collision.gameObject.GetComponent<StoneBaseCtrl>().CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();

        yield return new WaitForSeconds(1f);

        // Turning the collider off here closes the hit window that Anim opened at about 0.31 s.
        gameObject.GetComponent<BoxCollider2D>().enabled = false;
        SkillDispose();
    }
}
