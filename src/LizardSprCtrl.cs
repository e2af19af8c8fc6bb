/*
 * Drives a small monster that uses hit-and-run while its target is detected and registers a
 * home-then-fire sequence. A per-frame check picks at random between fleeing and a melee attack.
 * Unless an attack is already in progress, that check stops whatever pattern is running. Fire
 * spreads five bullets across a 140-degree fan around info.vDir, drawn from a pool of ten.
 * Patterns report through info.nState and clear procCurrPattern when they end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class LizardSprCtrl : MonsterBase
{
    public override void Init ()
    {
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 20f;

        // Ten bullets cover two full five-shot fans.
        Bullets.Init (10, MyOriBullets [0]);
        base.Init ();

        ComeAnim ( StateMachine, CheckSprState);
    }

    public override void CancelAllState ()
    {
        CancelCurrentState ();

        foreach (var item in liUsedCoroutines)
        {
            StopCoroutine (item);
        }
        liUsedCoroutines.Clear ();
    }

    protected override void MakeMonstersSequence ()
    {
        // TargetHomming reads its float as run time; Fire ignores it and is timed by its own
        // waits.
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>> ();

        liSeq.Add (new KeyValuePair<MonsterPattern, ObscuredFloat> (TargetHomming, 2.5f));
        liSeq.Add (new KeyValuePair<MonsterPattern, ObscuredFloat> (Fire, 2.5f));

        info.liSeq.Add (liSeq);
    }

    protected override void ApplyData ()
    {
    }

    #region 

    /// <summary>
    /// Every frame while the target is detected and not fleeing, the current pattern is cut off and
    /// a new one is started; an Attack or Fire in progress (nState 2) is left to finish before the next
    /// choice.
    /// </summary>
    IEnumerator CheckSprState ()
    {
        while (true)
        {
            if (info.bDetected && !info.bRunAway && info.nState != 2)
            {
                // Random.Range with ints excludes the upper bound, so ntaction is 0 or 1 with even
                // odds.
                int ntaction = Random.Range (0, 2);

                // Stopping the running pattern first keeps two patterns from moving the monster at
                // once.
                if (procCurrPattern != null)
                {
                    StopCoroutine (procCurrPattern);
                    procCurrPattern = null;
                }

                if (ntaction == 0)
                {
                    // RunAway sets bRunAway and Attack sets nState 2 before their first wait, so
                    // no new choice is made until the chosen one ends.
                    procCurrPattern = StartCoroutine (RunAway (2.5f));
                }
                else
                {
                    procCurrPattern = StartCoroutine (Attack (2.5f));
                }
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming (float _during)
    {
        float timer = 0f;

        info.nState = 1;

        while (timer < _during)
        {
            transform.position = transform.position + (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    IEnumerator RunAway (float _during)
    {
        // The check starts this only while the target is detected, so the flight runs in that
        // case; bRunAway is cleared at the end either way.
        if (info.bDetected)
        {
            float timer = 0f;

            info.bRunAway = true;
            info.nState = 1;
            while (timer < _during)
            {
                transform.position = transform.position + -(Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Attack (float _during)
    {
        SoundManager.Instance.Play ("sfx_mon_scratch_01");
        info.nState = 2;
        GetComponent<Animator> ().SetBool ("att", true);
        // The attack holds nState 2 for 1.03 s, which keeps the check loop from replacing it.
        yield return new WaitForSeconds (1.03f);

        info.nState = 0;
        GetComponent<Animator> ().SetBool ("att", false);

        procCurrPattern = null;
    }

    IEnumerator Fire (float _during)
    {
        // When the monster is not attackable, one frame passes and the pattern ends without
        // firing.
        if (!IsAttackableState ())
        {
            yield return null;
        }
        else
        {
            info.nState = 2;
            GetComponent<Animator> ().SetBool ("att", true);
            yield return new WaitForSeconds (1.03f);

            // Offsets of ±70 and ±35 degrees around info.vDir make a fan 140 degrees wide.
            Quaternion[] arrRot = new Quaternion[] { Quaternion.Euler (0, 0, 70),
                Quaternion.Euler (0, 0, 35),
                Quaternion.Euler (0, 0, 0),
                Quaternion.Euler (0, 0, -35),
                Quaternion.Euler (0, 0, -70) };

            SoundManager.Instance.Play ("sfx_mon_attack_stick_01");
            for (int i = 0 ; i < 5 ; i++)
            {
                GameObject bullet = Bullets.Alloc ();
                if (bullet)
                {
                    Quaternion rt = arrRot [i];
                    Vector2 vDir = (rt * (Vector3)info.vDir).normalized;
                    // Converts the shot direction to an angle from world right in the range 0 to
                    // 360 degrees for the sprite; for a direction of (0, -1) this is 360 - 90 =
                    // 270.
                    float deg = vDir.y > 0 ? Vector2.Angle (Vector2.right, vDir) : 360f - Vector2.Angle (Vector2.right, vDir);

                    bullet.GetComponent<BulletCtrl> ().Pool = Bullets;
                    bullet.GetComponent<BulletCtrl> ().Owner = gameObject;

                    bullet.transform.position = this.transform.position;
                    bullet.transform.rotation = Quaternion.Euler (0, 0, deg);
                    // Shots move at 5.04 units per second along their own direction.
                    bullet.GetComponent<LinearMovable> ().velocity = vDir * 5.04f;
                }
            }
            // Pose and state reset one frame after the shots spawn.
            yield return null;
            info.nState = 0;
            GetComponent<Animator> ().SetBool ("att", false);
        }
        procCurrPattern = null;
    }
    #endregion
}
