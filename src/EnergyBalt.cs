/*
 * A single bolt that moves as its own projectile: Fire aims it from the player, gives it velocity
 * 50 along the skill direction and starts CheckDisposePoint. OnTriggerEnter2D ends it on hit
 * points and on stones that call for it. The coroutine ends it once the bolt is rng or farther
 * from the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EnergyBalt : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl pCtrl = Player.GetComponent<PlayerCtrl>();

        // The input is vSkillFireDir's current value rather than the move direction, and no
        // zero-direction abort follows.
        vSkillFireDir = pCtrl.GetSkillDir(vSkillFireDir);

        //現在のプレイヤーの座標に配置
        transform.position = Player.transform.position;

        //魔法の角度変更
        transform.rotation = GetSkillRotation();


        GetComponent<LinearMovable>().velocity = vSkillFireDir * 50f;

        var mTemp = Player.GetComponent<PlayerCtrl>().info;
        mTemp.nMP -= nCost;

        StartCoroutine(CheckDisposePoint());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("HitPoint"))
        {
            // Damage is computed from Player and this skill, and a critical hit multiplies it by
            // 1.5.
            var dm = AppData.GetPlayerSkillDm(Player, this);

            var bCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Ctrl.Player);

            if (bCritical)
            {
                dm *= 1.5f;
            }

            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, () =>
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                return;
            }, bCritical);
        }
        else if(collision.CompareTag("Stone"))
        {
            StoneBaseCtrl obj = collision.gameObject.GetComponent<StoneBaseCtrl>();
            
            //1/3 ハト石は素通りする
            if (obj.CheckBulletDispose())
            {
                SkillDispose();
            }

            // bUseSkill is cleared on every stone contact, whether or not the bolt is disposed.
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            obj.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        // rng is read once when the coroutine starts, while the distance is measured each frame
        // from the player's current position, not from the launch point.
        float rng = Player.GetComponent<PlayerCtrl>().GetMaxAttackDistance(vSkillFireDir);

        while (true)
        {
            if(Vector2.Distance(Player.transform.position, transform.position) >= rng)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }

            // rng never changes, so this test can only end the loop on the first frame. For
            // example, with rng 0.3 and the bolt still at distance 0, the first test fails and
            // this one disposes the bolt.
            if(rng <= 0.5f)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }
            yield return null;
        }
    }
}
