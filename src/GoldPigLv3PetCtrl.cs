/*
 * Controls a pet that orbits the player at one unit, faces the nearest monster or the player's
 * heading, and fires three bullets in a fan. Init prepares a 30-bullet pool and starts CheckState,
 * which launches Rotation. Rotation's five-second bRotation toggling stops and resumes the orbit,
 * and Fire shoots along CheckState's latest vDir.
 */
using System.Collections;
using UnityEngine;

public class GoldPigLv3PetCtrl : PetBase
{
    /// <summary>
    /// No strNextPet is assigned here, unlike the lower levels.
    /// </summary>
    public override void Init()
    {
        LoadInfoFromDB();
        Player=AppData.FindPlayer();
        Bullets.Init(30, oriBullet);
        StartCoroutine(CheckState());
        StartCoroutine(Fire());
    }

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

            // Converts vDir to a heading in degrees: Vector2.Angle is unsigned, so negative-y
            // cases become 360 minus it, and (1,-1) yields 315.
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

            transform.position = Player.transform.position+ Quaternion.Euler(0, 0, wRot) * Vector2.right * 1;
            
            // The orbit angle is advanced after the yield, so it uses the new frame's deltaTime.
            yield return null;
            if (bRotation == true)
            {
                wRot += 90 * Time.deltaTime;
            }
        }
    }

    IEnumerator Fire()
    {
        // The interval is computed once: 2.5 seconds minus the added normal-attack ratio.
        WaitForSeconds wait = new WaitForSeconds(2.5f-AppData.GetPetAddNormalAttackRatio(strName));
        while (true)
        {
            // The target is tested before waiting, so the first volley is immediate when a monster
            // is near; the tutorial mode fires none.
            if (Target && AppData.eMainMode != AppData.MAIN_MODE.Main_Tutorial)
            {
                // Degree offsets for the spread; the same offset rotates both the bullet and its
                // velocity.
                float[] f = {-15,0,15 };
                for (int i = 0; i < 3; i++)
                {
                    // Pool misses skip single bullets, so a volley may carry fewer than three.
                    GameObject en = Bullets.Alloc();
                    if (en)
                    {
                        SoundManager.Instance.Play("sfx_pet_basic_attack_01");
                        en.GetComponent<PetBulletCtrl>().Player = Player;
                        en.GetComponent<PetBulletCtrl>().owner = Bullets;
                        en.transform.position = transform.position;
                        en.transform.rotation = transform.rotation*Quaternion.Euler(0,0,f[i]);
                        en.GetComponent<PetBulletCtrl>().fRatio = AppData.GetPetInfo(strName).fNormalRatio;
                        en.GetComponent<PetBulletCtrl>().fAddRatio = AppData.GetPetAddAttackRatio(strName);
                        en.GetComponent<LinearMovable>().velocity = Quaternion.Euler(0, 0,f[i])*vDir*20 ;
                    }
                }
            }
            yield return wait;
        }
    }
}
