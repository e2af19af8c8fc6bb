/*
 * A fire bolt shot from the player's first magic circle. Fire starts Anim, which aims the bolt,
 * places it on the circle, launches it after 0.1 s and hides the circle 0.5 s later. It then
 * starts CheckDisposePoint. The bolt ends on an enemy hit, a wall, a stone that calls for it, or
 * 20 units from the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireBolt : SkillBaseCtrl
{
    public override void Fire()
    {
        StartCoroutine(Anim());

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Anim()
    {
        var player_ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = player_ctrl.info.vMoveDir;
        vSkillFireDir = player_ctrl.GetSkillDir(vSkillFireDir);
        player_ctrl.info.vDir = vSkillFireDir;
        player_ctrl.CalcRotationFromVector(vSkillFireDir);

        player_ctrl.MagicCircles[0].SetActive(true);
        player_ctrl.MagicCircles[0].GetComponent<MagicCircle>().Fire();
        transform.position = player_ctrl.MagicCircles[0].transform.position;
        transform.rotation = GetSkillRotation();

        SoundManager.Instance.Play("sfx_skill_fire_bolt_01");
        yield return new WaitForSeconds(0.1f);
        // Speed is 20 times the aim vector; the bolt does not move during the first 0.1 s.
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 20.0f;
        yield return new WaitForSeconds(0.5f);

        player_ctrl.MagicCircles[0].SetActive(false);

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float damage = AppData.GetPlayerSkillDm(Player, this);
            bool bIsCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);

            // A critical hit scales damage by 1.5, e.g. 40 becomes 60.
            if (bIsCritical)
            {
                damage *= 1.5f;
            }

            // SkillDispose is handed to ProcessHit rather than called directly.
            collision.GetComponent<HitPoint>().ProcessHit(Player, damage, SkillDispose, bIsCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
            return;
        }
        else if (collision.CompareTag("Wall"))
        {
            SkillDispose();
            return;
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl t_stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
           
            // The stone decides whether the bolt stops, but CheckStateAndAction runs in both
            // cases.
            if (t_stone.CheckBulletDispose())
            {
                SkillDispose();
            }

            t_stone.CheckStateAndAction();
        }

    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            float nMaxDist = 20.0f;
            // Checked each frame against the player's current position, so the 20-unit limit moves
            // with the player.
            if (Vector2.Distance(Player.transform.position, transform.position) >= nMaxDist)
            {
                SkillDispose();
                break;
            }
            yield return null;
        }
    }

}
