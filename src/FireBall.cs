/*
 * A fire projectile launched from the player's first magic circle. Fire starts Anim, which aims,
 * shows the circle, sets the flame particles' rotation and after 0.1 s gives the ball its
 * velocity. It then starts CheckDisposePoint, which removes the ball 20 units from the player;
 * enemy hits, walls and some stones also dispose it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireBall : SkillBaseCtrl
{
    public override void Fire()
    {
        // Anim runs up to its first yield before returning, so aim and position are set before the
        // cost step.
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
        // Vector2.Angle gives an unsigned 0 to 180, so a downward aim is mapped into 180 to 360;
        // aiming straight down gives 90, which becomes 270.
        float t_angle = vSkillFireDir.y < 0 ? (360.0f - (Vector2.Angle(Vector2.right, vSkillFireDir))) : Vector2.Angle(Vector2.right, vSkillFireDir);


        player_ctrl.MagicCircles[0].SetActive(true);
        player_ctrl.MagicCircles[0].GetComponent<MagicCircle>().Fire();
        transform.position = player_ctrl.MagicCircles[0].transform.position;
        transform.rotation = GetSkillRotation();

        var main = transform.Find("fire").Find("Stamp_fire_stand88").gameObject.GetComponent<ParticleSystem>().main;
        // The particle start rotation is (180 - t_angle) in radians: 270 degrees gives -90, about
        // -1.571.
        float angle = (180 - t_angle) * Mathf.Deg2Rad;
        main.startRotation = new ParticleSystem.MinMaxCurve(angle);

        SoundManager.Instance.Play("sfx_skill_fire_ball_01");
        yield return new WaitForSeconds(0.1f);
        // The ball waits 0.1 s on the circle, then moves at 6.5 times the aim vector; the circle
        // is hidden 0.5 s later.
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 6.5f;
        yield return new WaitForSeconds(0.5f);

        player_ctrl.MagicCircles[0].SetActive(false);

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float damage = AppData.GetPlayerSkillDm(Player, this);
            bool bIsCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);

            if(bIsCritical)
            {
                damage *= 1.5f;
            }

            // SkillDispose is handed to ProcessHit as the callback; a critical hit first scales
            // damage by 1.5.
            collision.GetComponent<HitPoint>().ProcessHit(Player, damage, SkillDispose, bIsCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
            return;
        }
        else if (collision.CompareTag("Wall"))
        {
            SkillDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl t_stone = collision.gameObject.GetComponent<StoneBaseCtrl>();

            // The stone decides whether the ball stops, and its own action runs in both cases.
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
            // Measured to the player's current position, not the launch point, so the limit moves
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
