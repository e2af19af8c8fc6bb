/*
 * Puts a shield around the player that absorbs enemy bullets until its hit points or its time run
 * out. Fire sets the first sprite and gives the shield half the player's max HP, and Update keeps
 * it on the player facing their vDir. Each enemy bullet with an owner is ended and its owner's
 * attack is taken from fHP. At zero or below, BreakAnim flashes the break sprite and disposes the
 * skill; otherwise CheckDisposePoint disposes it after fDamageRatio seconds.
 */
using UnityEngine;
using System.Collections;

public class WaterShield : SkillBaseCtrl
{
    public Sprite[] sprState = null;
    public float fHP = 0f;

    public override void Fire()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = pc.info.vMoveDir;
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        transform.Find("spr").gameObject.GetComponent<SpriteRenderer>().sprite = sprState[0];
        transform.Find("spr").gameObject.GetComponent<SpriteRenderer>().color = Color.white;
        {
            PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
            info.nMP -= nCost;
        }
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        // Example: a max HP of 200 gives the shield 100 HP, so five hits from a monster with fAtt
        // 20 bring it to zero.
        fHP = Player.GetComponent<PlayerCtrl>().info.fMaxHP * 0.5f;
        SoundManager.Instance.Play("sfx_skill_water_shield_werden_01");
        StartCoroutine(CheckDisposePoint());
    }

    private void Update()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = pc.info.vDir;
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
    }

    private IEnumerator BreakAnim()
    {
        float timer = 0f;
        float mtimer = 0.1f;
        SpriteRenderer spr = transform.Find("spr").gameObject.GetComponent<SpriteRenderer>();
        Color start = new Color(1f, 1f, 1f, 0f);
        Color end = new Color(1f, 1f, 1f, 1f);
        spr.sprite = sprState[1];
        // Runs two 0.1 s phases: the break sprite fades in and then fades out, followed by the
        // sound and disposal.
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0;
        while (timer < mtimer)
        {
            spr.color = Color.Lerp(end, start, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        spr.color = start;
        SoundManager.Instance.Play("sfx_skill_water_shield_break_01");
        SkillDispose();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("EnemyBullet"))
        {
            if (collision.gameObject.GetComponent<MonsterBulletBaseCtrl>() != null)
            {
                if (collision.gameObject.GetComponent<MonsterBulletBaseCtrl>().Owner)
                    collision.gameObject.GetComponent<MonsterBulletBaseCtrl>().ActionBeforeDispose();

                // A bullet without an owner costs the shield nothing.
                if (collision.gameObject.GetComponent<MonsterBulletBaseCtrl>().Owner != null)
                {
                    fHP -= collision.gameObject.GetComponent<MonsterBulletBaseCtrl>().Owner.GetComponent<MonsterBase>().info.fAtt;
                }

                if (fHP <= 0f)
                {
                    StartCoroutine(BreakAnim());
                }
            }
        }
        else if(this.gameObject.CompareTag("Enemy") && collision.CompareTag("Skill"))
        {
            SoundManager.Instance.Play("sfx_skill_water_shield_break_01");
            SkillDispose();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        // Here fDamageRatio serves as the shield's lifetime in seconds.
        yield return new WaitForSeconds(fDamageRatio);
        SkillDispose();
    }
}
