/*
 * Throws a spinning blade along the skill direction. It keeps going through HitPoints and stops
 * only on certain stones or once it is 10 units from the player. Unlike the other skills here, it
 * never touches bUseSkill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoonBlade : SkillBaseCtrl
{
    public override void Fire()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();

        // There is no zero-direction check; the result is used as is.
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 15;

        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;

        StartCoroutine(CheckDisposePoint());
    }

    private void Update()
    {
        // 1800 degrees per second, five full turns each second.
        transform.Rotate(0, 0, Time.deltaTime * 1800);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Player, this);
            bool critical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if (critical) dm *= 1.5f;

            // A null callback means a hit does not end the blade, so one blade can hit many
            // targets.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, null, critical);
        }
        else if (collision.CompareTag("Stone"))
        {
            var stone = collision.gameObject.GetComponent<StoneBaseCtrl>();

            if (stone.CheckBulletDispose()) SkillDispose();

            stone.CheckStateAndAction();
        }
    }


    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // Measured from the player's current position, not the launch point, so range shifts
            // as the player moves.
            if (Vector2.Distance(Player.transform.position, transform.position) >= 10)
            {
                SkillDispose();
                break;
            }
            yield return null;
        }
    }
}
