/*
 * Performs a short wind strike around the player that lasts 0.9 seconds. Fire aims the skill from
 * the move direction and starts CheckDisposePoint. That coroutine re-aims, turns the player and
 * keeps the skill on them every frame until the timer runs out. Trigger contacts damage hit points
 * and notify stones but never end the strike early.
 */
using UnityEngine;
using System.Collections;

public class BlowAttack : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = pc.info.vMoveDir;
        vSkillFireDir = pc.GetSkillDir(vSkillFireDir);
        pc.info.vDir = vSkillFireDir;
        pc.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        {
            PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
            info.nMP -= nCost;
        }
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        SoundManager.Instance.Play("sfx_skill_wind_blowattack_01");
        StartCoroutine(CheckDisposePoint());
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
            // Passing null gives no disposal callback, so a single strike can damage several hit
            // points during its life.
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
        float timer = 0f;
        float mtimer = 0.9f;
        PlayerCtrl pc = Player.GetComponent<PlayerCtrl>();

        while (timer < mtimer)
        {
            vSkillFireDir = pc.info.vMoveDir;
            vSkillFireDir = pc.GetSkillDir(vSkillFireDir);
            pc.info.vDir = vSkillFireDir;
            pc.CalcRotationFromVector(vSkillFireDir);
            transform.position = Player.transform.position;
            transform.rotation = GetSkillRotation();

            yield return null;
            // The timer grows only after the yield, so the first frame always runs and the strike
            // lasts at least 0.9 s of game time.
            timer += Time.deltaTime;
        }
        SkillDispose();
    }
}
