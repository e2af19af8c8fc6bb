/*
 * Controls a fire-dragon pet that stays one unit from the player and fires pooled bullets and
 * fireballs along the direction it faces. CheckState updates Target, vDir, rotation and orbit
 * position every frame. The two firing coroutines read those values whenever they spawn a
 * projectile. bRotation is written by Rotation and by FieldFire, and CheckState uses it to decide
 * whether the orbit angle advances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireDragonLv2PetCtrl : PetBase
{
    public GameObject FireBallOri;
    private ObjectPool FireBalls = new ObjectPool();

    public override void Init()
    {
        // Stores the name held in strNextPet before the stats are loaded.
        strNextPet = "FireDragonLv3Pet";
        LoadInfoFromDB();
        Player = AppData.FindPlayer();
        Bullets.Init(10, oriBullet);
        // Three fireballs can be in flight at once; when Alloc returns nothing, that cast is
        // skipped.
        FireBalls.Init(3, FireBallOri);
        StartCoroutine(FieldFire());
        StartCoroutine(CheckState());
        StartCoroutine(Fire());
    }

    public override IEnumerator Rotation()
    {
        while (true)
        {
            // Flips between spinning and standing still every five seconds.
            bRotation = true;
            yield return new WaitForSeconds(5.0f);
            bRotation = false;
            yield return new WaitForSeconds(5.0f);
        }
    }

    public override IEnumerator CheckState()
    {
        var wRot = 0.0f;
        StartCoroutine(Rotation());

        while (true)
        {
            if (Player == null)
                Player = AppData.FindPlayer();
            Target = FindMonster_ByDistance();
            if (Target)
            {
                vDir = (Target.transform.position - transform.position).normalized;
            }
            else
            {
                vDir = Player.GetComponent<PlayerCtrl>().info.vDir;
            }

            var angle = 0f;
            // With y = 0 the else branch runs, so a direction of (1, 0) gives 360, which is the
            // same rotation as 0.
            if (vDir.y > 0)
            {
                angle = Vector2.Angle(Vector2.right, vDir);
            }
            else
            {
                angle = 360 - Vector2.Angle(Vector2.right, vDir);
            }
            transform.rotation = Quaternion.Euler(0, 0, angle);
            // The orbit offset is Vector2.right rotated by wRot and scaled by 1.0, so at wRot = 90
            // the pet sits one unit straight above the player.
            transform.position = Player.transform.position + Quaternion.Euler(0, 0, wRot) * Vector2.right * 1.0f;
            yield return null;
            if (bRotation)
            {
                // The angle advances after the yield, using that frame's deltaTime.
                wRot += 90 * Time.deltaTime;
            }
        }
    }

    IEnumerator FieldFire()
    {
        var wt = new WaitForSeconds(AppData.GetPetSkillCooltime(strName, true));
        while (true)
        {
            yield return wt;
            // While the mode is at or below None the cooldown still passes but no fireball is
            // cast.
            if (AppData.eMainMode <= AppData.MAIN_MODE.None)
                continue;
            var ob = FireBalls.Alloc();
            if (ob)
            {
                Speak(LocalizedDiscription.GetDiscript(strSkill[Random.Range(0, strSkill.Length)]));
                // There is no yield between this line and the one that sets bRotation back to
                // true, so CheckState never sees false here; true stays until Rotation writes the
                // flag again.
                bRotation = false;
                ob.transform.position = transform.position;
                ob.transform.rotation = transform.rotation;
                // Fireballs move at 5 units per second along vDir, and normal bullets move at 20.
                ob.GetComponent<LinearMovable>().velocity = vDir * 5.0f;
                ob.GetComponent<FireDragon_FireBallCtrl>().Player = Player;
                // The fireball needs its pool reference so that it can free itself on impact.
                ob.GetComponent<FireDragon_FireBallCtrl>().owner = FireBalls;
                ob.GetComponent<FireDragon_FireBallCtrl>().fRatio = AppData.GetPetSkillRatio(strName);
                bRotation = true;
            }
        }
    }

    IEnumerator Fire()
    {
        // The interval is 2.5 seconds minus the pet's added normal-attack ratio, read once; a
        // ratio of 0.3 gives 2.2 seconds.
        var wt = new WaitForSeconds(2.5f - AppData.GetPetAddNormalAttackRatio(strName));
        while (true)
        {
            // Bullets fire only while a monster is targeted and never in the tutorial mode.
            if (Target && AppData.eMainMode != AppData.MAIN_MODE.Main_Tutorial)
            {
                var bullet = Bullets.Alloc();
                if (bullet)
                {
                    SoundManager.Instance.Play("sfx_pet_basic_attack_01");
                    bullet.GetComponent<PetBulletCtrl>().Player = Player;
                    bullet.GetComponent<PetBulletCtrl>().owner = Bullets;
                    bullet.transform.position = transform.position;
                    bullet.transform.rotation = transform.rotation;
                    bullet.GetComponent<PetBulletCtrl>().fRatio = AppData.GetPetInfo(strName).fNormalRatio;
                    bullet.GetComponent<PetBulletCtrl>().fAddRatio = AppData.GetPetAddAttackRatio(strName);
                    bullet.GetComponent<LinearMovable>().velocity = vDir * 20;
                }
            }
            yield return wt;
        }
    }

}
