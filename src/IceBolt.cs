/*
 * Launches a single ice bolt from the player's second magic circle. The bolt flies until it hits
 * something or gets 20 units from the player. Fire starts Anim before paying MP. Anim's aiming
 * runs synchronously up to its first yield, so the direction and position are already set when
 * Fire returns.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceBolt : SkillBaseCtrl
{
    public override void Fire()
    {
        StartCoroutine(Anim());

        PlayerCtrl.PlayerInfo playerinfo = Player.GetComponent<PlayerCtrl>().info; 
        playerinfo.nMP -= (ObscuredInt)(int)nCost;

        Player.GetComponent<PlayerCtrl>().info.bAtt = (ObscuredBool)false;

        StartCoroutine(CheckDisposePoint());
    }

    

    IEnumerator Anim()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);

        ctrl.info.vDir = vSkillFireDir;

        ctrl.CalcRotationFromVector(vSkillFireDir);

        ctrl.MagicCircles[1].SetActive(true);
        ctrl.MagicCircles[1].GetComponent<MagicCircle>().Fire();
        transform.position = ctrl.MagicCircles[1].transform.position;
        transform.rotation = GetSkillRotation();

        SoundManager.Instance.Play("sfx_skill_water_icebolt_01");

        // The bolt stays still for 0.1 s while the circle plays, then moves at 20 times the fire
        // direction.
        yield return new WaitForSeconds(0.1f);
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 20f;

        yield return new WaitForSeconds(0.5f);

        // The circle is switched off 0.6 s after the cast, whether or not the bolt is still
        // flying.
        ctrl.MagicCircles[1].SetActive(false);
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
            
            // SkillDispose is passed as the callback, so a hit point ends the bolt through
            // ProcessHit.
            hit.ProcessHit(Player, ndm, SkillDispose, bcri);
            hit.ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            SkillDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl obj = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (obj.CheckBulletDispose())
            {
                SkillDispose();
            }
            obj.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            float fMaxR = 20f;
            // Distance is measured from the player's current position, so a player who moves after
            // the bolt extends its range.
            if (Vector2.Distance(Player.transform.position, transform.position) >= fMaxR)
            {
                SkillDispose();
                break;
            }
            yield return null;
        }
    }
}
