/*
 * Creates a circular freezing area around the player that damages every hit point its trigger
 * collider reaches. Fire aims, pays the MP cost and starts three coroutines. CircleScale grows the
 * collider, and Anim fades the circle sprites and starts ParAnim, which plays particles and
 * disposes the skill. CircleScale and Anim both wait 0.5 s first, so the collider starts growing
 * as the sound plays. The skill ends about 2.2 s after Fire (0.5 + 0.2 + 1.5).
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrostField : SkillBaseCtrl
{
    /// <summary>
    /// Sprites that fade in one at a time and then fade out together. Each one needs a
    /// SpriteRenderer.
    /// </summary>
    public List<GameObject> liCircles = new List<GameObject>();


    public override void Fire()
    {
        var move = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = move.info.vMoveDir;
        vSkillFireDir = move.GetSkillDir(vSkillFireDir);
        move.info.vDir = vSkillFireDir;
        move.CalcRotationFromVector(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();


        PlayerCtrl.PlayerInfo playerinfo = Player.GetComponent<PlayerCtrl>().info;
        playerinfo.nMP -= (ObscuredInt)(int)nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = (ObscuredBool)false;

        StartCoroutine(CircleScale());

        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }
    

    IEnumerator CircleScale()
    {
        float timer = 0;
        float mtimer = 0.35f;

        CircleCollider2D colCir = GetComponent<CircleCollider2D>();
        // The radius starts at 0.1 and holds there during the 0.5 s windup.
        colCir.radius = 0.1f;

        yield return new WaitForSeconds(0.5f);

        float fMaxR = 5f;

        while (timer < mtimer)
        {
            // Linear growth from 0.1 to 5 over 0.35 s. At 0.175 s the radius is 0.1 + 0.5 × 4.9 =
            // 2.55.
            colCir.radius = Mathf.Lerp(0.1f, fMaxR, timer / mtimer);
            yield return null;
            timer +=  Time.deltaTime;
        }

        
        // The loop exits before the fraction reaches 1, so the final radius is set explicitly.
        colCir.radius = fMaxR;
    }
    


    IEnumerator ParAnim()
    {
        var Par = transform.Find("par").gameObject;
        yield return new WaitForSeconds(0.2f);

        Par.GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(1.5f);
        // This is the path that ends the skill, since CheckDisposePoint only yields once.
        SkillDispose();
    }


    IEnumerator Anim()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();

        Color start = new Color(1, 1, 1, 0);
        Color end = new Color(1, 1, 1, 1);

        for(int i = 0 ; i < liCircles.Count ; i++)
        {
            liCircles[i].GetComponent<SpriteRenderer>().color = start;
        }
        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.Play("sfx_skill_water_frost_field_01");

        StartCoroutine(ParAnim());
        for (int i = 0 ; i < liCircles.Count ; i++)
        {
            // Circles fade in one after another at about 0.05 s each, so the sequence takes
            // roughly 0.05 × count seconds.
            for(float timer = 0, mtimer = 0.05f ; timer < mtimer ; timer += Time.deltaTime)
            {
                liCircles[i].GetComponent<SpriteRenderer>().color = Color.Lerp(start, end, timer / mtimer);
                yield return null;
            }
        }

        for(float all_timer = 0, all_mtimer = 0.5f;
            all_timer < all_mtimer;
            all_timer += Time.deltaTime)
        {
            for(int i = 0 ; i < liCircles.Count ; i++)
            {
                liCircles[i].GetComponent<SpriteRenderer>().color = Color.Lerp(end, start, all_timer / all_mtimer);
            }
            yield return null;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float ndm = AppData.GetPlayerSkillDm(Player, this);
            var hit = collision.GetComponent<HitPoint>();
            bool bcri = AppData.IsPlayerCriticalAttack(hit.Owner, Player);
            if (bcri)
            {
                ndm *= 1.5f;
            }

            // A null callback leaves the field in place after a hit. There is no Wall branch, so
            // walls do not affect it.
            hit.ProcessHit(Player, ndm, null, bcri);
            hit.ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl obj = collision.gameObject.GetComponent<StoneBaseCtrl>();
            obj.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {        
        yield return null;
    }
}
