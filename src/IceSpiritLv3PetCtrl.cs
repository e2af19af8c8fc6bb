/*
 * Runs a pet that orbits the player, faces the nearest monster or the player's heading, fires
 * single bullets and periodically puts a shield on the player. bShield links two loops. ShieldFire
 * raises a fresh shield when none is up, and CheckState drops the flag once the shield object is
 * inactive, keeps the shield on the player and syncs its visibility each frame. Rotation, launched
 * from CheckState, pauses the orbit every other five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceSpiritLv3PetCtrl : PetBase
{
    /// <summary>
    /// Whether a shield should be showing; ShieldFire and CheckState both write it.
    /// </summary>
    public bool bShield;
    public GameObject	Shield;

    /// <summary>
    /// No strNextPet is set at this level.
    /// </summary>
    public override void Init()
    {
        LoadInfoFromDB();
        Player=AppData.FindPlayer();
        Bullets.Init(10, oriBullet);
        StartCoroutine(CheckState());
        StartCoroutine(ShieldFire());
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

            // Vector2.Angle gives 0 to 180, so below the x axis the heading becomes 360 minus it;
            // (0,-1) gives 270.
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
            transform.position = Player.transform.position + Quaternion.Euler(0, 0, wRot) * Vector2.right * 1;

            // Clears the flag when the shield was deactivated elsewhere, so a new one can be
            // raised at the next cooldown.
            if (bShield && Shield.activeInHierarchy == false)
            {
                bShield = false;
            }
            if (bShield)
            {
                // Tracks the player's position, not the pet's.
                Shield.transform.position = Player.transform.position;
            }

            // Mirrors the flag onto the object every frame.
            Shield.SetActive(bShield);
            yield return null;
            if (bRotation == true)
            {
                // A quarter turn per second, only during Rotation's active phase.
                wRot += 90 * Time.deltaTime;
            }
        }
    }

    IEnumerator ShieldFire()
    {
        WaitForSeconds wait = new WaitForSeconds(AppData.GetPetSkillCooltime(strName, true));
        while (true)
        {
            // Waits one full cooldown first; the duration was read once at start.
            yield return wait;
            if (AppData.eMainMode >= 0)
            {
                // An existing shield is never renewed early.
                if (bShield == false)
                {
                    Speak(LocalizedDiscription.GetDiscript(strSkill[Random.Range(0, strSkill.Length)]));
                    SoundManager.Instance.Play("sfx_pet_icespirit_shield_01");
                    bShield = true;
                    Shield.GetComponent<PetsShieldCtrl>().nCount = 0;
                    // nCount starts at zero, and nMaxCount is 3 here.
                    Shield.GetComponent<PetsShieldCtrl>().nMaxCount = 3;
                    // Must activate here: otherwise CheckState would see bShield true on an
                    // inactive object and clear it straight away.
                    Shield.SetActive(bShield);
                }
            }
        }
    }

    IEnumerator Fire()
    {
        // For example, with an added ratio of 0.4 the interval is 2.1 seconds.
        WaitForSeconds wait = new WaitForSeconds(2.5f- AppData.GetPetAddNormalAttackRatio(strName));
        while (true)
        {
            // The target check precedes the wait, so a nearby monster is shot at once; nothing
            // fires in tutorial mode.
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
                    // Bullets fly at 20 units per second along the facing.
                    en.GetComponent<LinearMovable>().velocity = vDir * 20f;
                }
            }
            yield return wait;
        }
    }
}
