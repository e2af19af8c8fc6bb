/*
 * Drives a pet that circles the player one unit out, faces the nearest monster (or the player's
 * heading when none is found), fires single bullets at it and, on a skill cooldown, launches a
 * fireball. Init loads data, fills two pools and starts three coroutines. CheckState starts
 * Rotation, whose bRotation flag pauses the orbit and which FieldFire also writes. CheckState
 * rewrites Target and vDir every frame, and both firing loops read them, so shots follow the
 * current facing.
 */
using System.Collections;
using UnityEngine;

public class FireDragonLv3PetCtrl : PetBase
{
    /// <summary>
    /// Fireball pool cloned from FireBallOri and sized to three in Init; when Alloc yields nothing,
    /// the launch is skipped.
    /// </summary>
    ObjectPool FireBalls = new ObjectPool();
    public GameObject FireBallOri;

    public override void Init()
    {
        LoadInfoFromDB();
        Player=AppData.FindPlayer();
        Bullets.Init(10, oriBullet);
        FireBalls.Init(3, FireBallOri);
        // CheckState starts before Fire, and its first pass runs inside StartCoroutine up to its
        // first yield, so Target and vDir are set before Fire first checks them.
        StartCoroutine(FieldFire());
        StartCoroutine(CheckState());
        StartCoroutine(Fire());
    }

    /// <summary>
    /// Flips bRotation to give five seconds of orbiting, then five seconds standing still;
    /// CheckState reads the flag after each frame.
    /// </summary>
    public override IEnumerator Rotation()
    {
        while (true)
        {
            bRotation = true;
            yield return new WaitForSeconds(5);
            bRotation = false;
            yield return new WaitForSeconds(5);
        }
    }

    public override IEnumerator CheckState()
    {
        float wRot = 0;
        StartCoroutine(Rotation());
        while (true)
        {
            if (Player == null)
            {
                Player = AppData.FindPlayer();
            }
            Target = FindMonster_ByDistance();

            if (Target)
            {
                vDir = (Target.transform.position - transform.position).normalized;
            }
            else
            {
                vDir = Player.GetComponent<PlayerCtrl>().info.vDir;
            }

            // Vector2.Angle is unsigned (0 to 180), so downward directions are mirrored: vDir
            // (0,-1) gives 90, then 360 - 90 = 270 degrees.
            float f = 0;
            if (vDir.y > 0)
            {
                f = Vector2.Angle(Vector2.right, vDir);
            }
            else
            {
                f = 360 - Vector2.Angle(Vector2.right, vDir);
            }

            transform.rotation = Quaternion.Euler(0, 0, f);
            // Radius-one offset at angle wRot: wRot 0 puts the pet right of the player, and 90
            // puts it directly above.
            transform.position = Player.transform.position+ Quaternion.Euler(0, 0, wRot) * Vector2.right * 1;

            yield return null;
            if (bRotation == true)
            {
                // A quarter turn per second of frame time, so one five-second active phase covers
                // 450 degrees.
                wRot += 90 * Time.deltaTime;
            }
            
        }
    }

    IEnumerator FieldFire()
    {
        // Cooldown is read once, so the first fireball waits a full cooldown and later changes to
        // the value are not picked up.
        WaitForSeconds wait = new WaitForSeconds(AppData.GetPetSkillCooltime(strName, true));
        while (true)
        {
            yield return wait;
            if (AppData.eMainMode >= 0)
            {
                GameObject obj = FireBalls.Alloc();
                if (obj)
                {
                    Speak(LocalizedDiscription.GetDiscript(strSkill[Random.Range(0, strSkill.Length)]));
                    // No yield separates this from the reset below, so the net result is bRotation
                    // true, which resumes the orbit even during Rotation's pause until Rotation
                    // next writes the flag.
                    bRotation = false;
                    obj.transform.position = transform.position;
                    obj.transform.rotation = transform.rotation;
                    // Fireballs move at 5 units per second along the facing, a quarter of the
                    // bullet speed.
                    obj.GetComponent<LinearMovable>().velocity = vDir * 5f;
                    obj.GetComponent<FireDragon_FireBallCtrl>().Player = Player;
                    obj.GetComponent<FireDragon_FireBallCtrl>().owner = FireBalls;
                    obj.GetComponent<FireDragon_FireBallCtrl>().fRatio = AppData.GetPetSkillRatio(strName);
                    bRotation = true;
                }
            }
        }
    }
    IEnumerator Fire()
    {
        // Interval is 2.5 seconds minus the added normal-attack ratio, so a ratio of 0.5 gives 2
        // seconds; it is read once.
        WaitForSeconds wait = new WaitForSeconds(2.5f - AppData.GetPetAddNormalAttackRatio(strName));
        while (true)
        {
            // The check comes before the wait, so a target present at start is shot at once;
            // nothing fires in tutorial mode.
            if (Target && AppData.eMainMode != AppData.MAIN_MODE.Main_Tutorial)
            {
                GameObject en = Bullets.Alloc();
                if (en)
                {
                    SoundManager.Instance.Play("sfx_pet_basic_attack_01");
                    en.GetComponent<PetBulletCtrl>().Player = Player;
                    en.GetComponent<PetBulletCtrl>().owner = Bullets;
                    en.transform.position = transform.position;
                    en.transform.rotation = transform.rotation;
                    en.GetComponent<PetBulletCtrl>().fRatio = AppData.GetPetInfo(strName).fNormalRatio;
                    en.GetComponent<PetBulletCtrl>().fAddRatio = AppData.GetPetAddAttackRatio(strName);
                    en.GetComponent<LinearMovable>().velocity = vDir * 20f;
                }
            }
            yield return wait;
        }
    }
}
