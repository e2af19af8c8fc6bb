/*
 * Drives a pet that orbits the player one unit out, aims at the nearest monster or, lacking one,
 * the player's heading, and fires a three-bullet fan. Init fills a 30-bullet pool and starts
 * CheckState, which starts Rotation. Rotation's bRotation flag halts the orbit every other five
 * seconds. CheckState's Target and vDir feed Fire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoldPigLv1PetCtrl : PetBase
{
    public override void Init()
    {
        // Names the pet that follows this one; it is assigned before LoadInfoFromDB runs.
        strNextPet = "GoldPigLv2Pet";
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

            // Turns vDir into a 0–360 heading: normalized (1,1) gives 45, while (1,-1) gives 360 -
            // 45 = 315.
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

            // Orbit position: one unit from the player at angle wRot.
            transform.position = Player.transform.position+ Quaternion.Euler(0, 0, wRot) * Vector2.right * 1;
            
            yield return null;
            if (bRotation == true)
            {
                // 90 degrees per second of the frame just resumed, applied only during Rotation's
                // active phase.
                wRot += 90 * Time.deltaTime;
            }
        }
    }

    IEnumerator Fire()
    {
        // 2.5 seconds less the added normal-attack ratio, read once when Fire starts.
        WaitForSeconds wait = new WaitForSeconds(2.5f- AppData.GetPetAddNormalAttackRatio(strName));
        while (true)
        {
            if (Target && AppData.eMainMode != AppData.MAIN_MODE.Main_Tutorial)
            {
                // Fan offsets in degrees. Each bullet's rotation and its velocity turn by the same
                // offset, so it flies the way it faces.
                float[] f = { -15, 0, 15 };
                for (int i = 0; i < 3; i++)
                {
                    // Up to three bullets per volley. If the pool runs dry partway, the rest are
                    // skipped, and the sound plays once per bullet obtained.
                    GameObject en = Bullets.Alloc();
                    if (en)
                    {
                        SoundManager.Instance.Play("sfx_pet_basic_attack_01");
                        en.GetComponent<PetBulletCtrl>().Player = Player;
                        en.GetComponent<PetBulletCtrl>().owner = Bullets;
                        en.transform.position = transform.position;
                        en.transform.rotation = transform.rotation * Quaternion.Euler(0, 0, f[i]);
                        en.GetComponent<PetBulletCtrl>().fRatio = AppData.GetPetInfo(strName).fNormalRatio;
                        en.GetComponent<PetBulletCtrl>().fAddRatio = AppData.GetPetAddAttackRatio(strName);
                        en.GetComponent<LinearMovable>().velocity = Quaternion.Euler(0, 0, f[i]) * vDir * 20;
                    }
                }
            }
            yield return wait;
        }
    }
}
