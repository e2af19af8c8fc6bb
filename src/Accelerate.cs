/*
 * Gives the player a timed run-speed buff with a short visual effect. Fire starts several
 * coroutines in the same frame: Bill keeps the two sprites floating above the skill and turned
 * toward the camera, and Anim plays a fade-in followed by a pulse. CheckDisposePoint saves
 * fRunSpeed, multiplies it, waits five seconds, writes the saved value back and then disposes the
 * skill. Update snaps the skill to the player every frame, so the effects move with them.
 */
using UnityEngine;
using System.Collections;

public class Accelerate : SkillBaseCtrl
{

    public override void Fire()
    {
        SoundManager.Instance.Play("sfx_skill_wind_haste_01");
        StartCoroutine(Bill());
        StartCoroutine(Anim());
        StartCoroutine(DisposeAnim());
        {
            PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
            info.nMP -= nCost;
        }
        // Clears the player's bAtt flag as soon as the skill fires, rather than when the buff
        // ends.
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Bill()
    {
        GameObject spr1 = transform.Find("spr").gameObject;
        GameObject spr2 = transform.Find("spr (1)").gameObject;

        while (true)
        {
            spr1.transform.position = transform.position + new Vector3(0f, 1.05f, 0f);
            spr2.transform.position = transform.position + new Vector3(0f, 1.05f, 0f);
            spr1.transform.rotation = Camera.main.transform.rotation;
            spr2.transform.rotation = Camera.main.transform.rotation;
            yield return null;
        }
    }
    IEnumerator Anim()
    {
        transform.position = Player.transform.position;
        transform.rotation = Player.transform.rotation;
        Color start = new Color(1f, 1f, 1f, 0f);
        Color end = new Color(1f, 1f, 1f, 1f);
        float timer = 0f;
        float mtimer = 0.7f;

        GameObject img1 = transform.Find("spr").gameObject;
        GameObject img2 = transform.Find("spr (1)").gameObject;
        SpriteRenderer spr1_spr = img1.GetComponent<SpriteRenderer>();
        SpriteRenderer spr2_spr = img2.GetComponent<SpriteRenderer>();

        spr1_spr.color = start;
        spr2_spr.color = start;

        // Fades spr from transparent to opaque over 0.7 s, while spr (1) stays transparent during
        // this phase.
        while (timer < mtimer)
        {
            spr1_spr.color = Color.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }

        timer = 0;
        mtimer = 0.5f;
        // At 360 degrees per second, deg goes from 0 to about 180 during the 0.5 s phase. The
        // absolute sine therefore takes spr (1) alpha from 0 up to 1 at about 0.25 s and back near
        // 0, giving one pulse.
        float speed = 360f;
        float deg = 0f;
        spr2_spr.color = end;

        while (timer < mtimer)
        {
            spr2_spr.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
            yield return null;
            timer += Time.deltaTime;
            deg += Time.deltaTime * speed;
        }
        spr1_spr.color = start;
        spr2_spr.color = start;
    }

    IEnumerator DisposeAnim()
    {
        yield return new WaitForSeconds(3f);
        float timer = 0f;
        float mtimer = 2f;

        ParticleSystem par = transform.Find("par").gameObject.GetComponent<ParticleSystem>();
        Color curColor;
        Color col = par.main.startColor.color;
        while (timer < mtimer)
        {
            float ratio = 1f - (timer / mtimer);
            curColor = new Color(col.r, col.g, col.b, col.a * ratio);
            yield return null;
            timer += Time.deltaTime;
        }
    }

    void Update()
    {
        transform.position = Player.transform.position;
    }

    public override IEnumerator CheckDisposePoint()
    {
        WaitForSeconds wait = new WaitForSeconds(5f);
        // The speed is read before the change so the exact value can be written back later. Any
        // other change to fRunSpeed made during the five seconds is lost at that restore.
        float oriMoveSpeed = Player.GetComponent<PlayerCtrl>().info.fRunSpeed;
        // Example: fDamageRatio 0.5 gives a ratio of 1.5, so the multiply below turns a run speed
        // of 4 into 6.
        float ratio = 1 + fDamageRatio;
        {
            PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
            info.fRunSpeed *= ratio;
        }
        yield return wait;
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = oriMoveSpeed;
        SkillDispose();
    }
}
