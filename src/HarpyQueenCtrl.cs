/*
 * Drives a boss that runs a fixed pattern list: it moves along info.vDir, fires a six-shot ring
 * whose shots burst into eight-way spreads, moves again, then fires two wing fans. Each pattern is
 * a coroutine that sets info.nState and Animator flags while it runs and clears procCurrPattern
 * when it ends. Fire and WingEffect first free every bullet in the shared Bullets pool and then
 * draw new ones. Init sizes that pool and starts the entry animation, and CancelAllState stops the
 * current pattern along with the coroutines tracked in liUsedCoroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class HarpyQueenCtrl : MonsterBase
{
    public override void Init ()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 60f;

        // The pool size of 48 matches the largest batch drawn at once: Fire's second stage spawns
        // 6 × 8 bullets after freeing its first six.
        Bullets.Init (48, MyOriBullets [0]);
        base.Init ();

        ComeAnim ( StateMachine, CheckArcState);
        SoundManager.Instance.Play ("sfx_boss_middle_07");
    }

    public override void CancelAllState ()
    {
        CancelCurrentState ();

        // Stops each tracked coroutine, then empties the list so a later cancel doesn't stop the
        // same handles again.
        foreach (var item in liUsedCoroutines)
        {
            StopCoroutine (item);
        }
        liUsedCoroutines.Clear ();
    }

    protected override void MakeMonstersSequence ()
    {
        // Each entry pairs a pattern coroutine with a float. Of these entries only TargetHomming
        // reads it, as its run time in seconds; Fire and WingEffect are timed by their own waits.
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>> ();

        liSeq.Add (new KeyValuePair<MonsterPattern, ObscuredFloat> (TargetHomming, 1.5f));
        liSeq.Add (new KeyValuePair<MonsterPattern, ObscuredFloat> (Fire, 4.5f));
        liSeq.Add (new KeyValuePair<MonsterPattern, ObscuredFloat> (TargetHomming, 1.5f));
        liSeq.Add (new KeyValuePair<MonsterPattern, ObscuredFloat> (WingEffect, 4.5f));

        info.liSeq.Add (liSeq);
    }

    protected override void ApplyData ()
    {
    }

    #region 

    IEnumerator CheckArcState ()
    {
        while (true)
        {
            yield return null;
        }
    }

    IEnumerator TargetHomming (float _during)
    {
        // Clears both attack poses so the animator leaves any Fire or WingEffect pose while
        // moving.
        GetComponent<Animator> ().SetBool ("att",false);
        GetComponent<Animator> ().SetBool ("att2",false);

        float timer = 0f;

        info.nState = 1;
        while (timer < _during)
        {
            // Moves along info.vDir at fRunSpeed units per second; with a speed of 2 and the 1.5 s
            // from the sequence, the monster covers 3 units.
            transform.position = transform.position + (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }

        // Clearing procCurrPattern marks the pattern as finished; every pattern here ends this
        // way.
        procCurrPattern = null;
    }

    IEnumerator RunAway (float _during)
    {
        // Flees only when the target is detected at the start; otherwise the flags are reset at
        // once and the pattern ends.
        if (info.bDetected)
        {
            float timer = 0f;

            info.bRunAway = true;
            info.nState = 1;
            while (timer < _during)
            {
                // The negated direction moves the monster away along info.vDir at the same speed
                // it uses for homing.
                transform.position = transform.position + -(Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire (float _during)
    {
        // Reclaims every bullet still out from earlier attacks, so the whole pool is free for this
        // pattern.
        Bullets.AllFree ();

        info.nState = 2;
        GetComponent<Animator> ().SetBool ("att", true);

        // Shots appear 0.45 s after the attack pose starts.
        yield return new WaitForSeconds (0.45f);

        float deg = 60f;
        float sdeg = 0;
        List<GameObject> liUsed = new List<GameObject> ();
        SoundManager.Instance.Play ("sfx_mon_attack_one_02");
        for (int i = 0 ; i < 6 ; i++)
        {
            GameObject bullet = Bullets.Alloc ();
            if (bullet)
            {
                // Angles of 0, 60, ..., 300 degrees from info.vDir give a ring of six evenly
                // spaced shots, each moving out at 3.04 units per second.
                float _deg = sdeg + deg * i;

                Quaternion rt = Quaternion.Euler (0, 0, _deg);
                Vector2 vDir = (rt * (Vector3)info.vDir).normalized;

                bullet.GetComponent<BulletCtrl> ().Pool = Bullets;
                bullet.GetComponent<BulletCtrl> ().Owner = gameObject;

                bullet.transform.position = this.transform.position;
                bullet.transform.rotation = rt;
                bullet.GetComponent<LinearMovable> ().velocity = vDir * 3.04f;

                liUsed.Add (bullet);
            }
        }

        // Positions are taken after 2 s of flight and read right after each shot is freed; liPoss
        // keeps the same order as liUsed.
        yield return new WaitForSeconds (2f);
        List<Vector2> liPoss = new List<Vector2> ();
        liUsed.ForEach (x => {
            Bullets.Free (x);
            liPoss.Add (x.transform.position);
        });

        float spiral = 45f;
        for (int i = 0 ; i < 6 ; i++)
        {
            float _deg = sdeg + deg * i;

            // liPoss[i] is the burst point of the i-th ring shot.
            Vector2 tpos = liPoss [i]; 
            Vector2 tdir = (Quaternion.Euler (0, 0, _deg) * (Vector3)Vector2.right).normalized;
            for (int j = 0 ; j < 8 ; j++)
            {
                // Each burst sends eight shots 45 degrees apart, starting at the ring angle
                // measured from world right rather than from info.vDir; for i = 1 that gives 60,
                // 105, ..., 375 degrees.
                float _deg2 = _deg + spiral * j;
                Vector2 tdir2 = (Quaternion.Euler (0, 0, _deg2) * (Vector3)Vector2.right).normalized;
                GameObject bullet = Bullets.Alloc ();
                if (bullet != null)
                {
                    bullet.GetComponent<BulletCtrl> ().Pool = Bullets;
                    bullet.GetComponent<BulletCtrl> ().Owner = gameObject;

                    bullet.transform.position = tpos;
                    bullet.transform.rotation = transform.rotation;
                    bullet.GetComponent<LinearMovable> ().velocity = tdir2 * 6.04f;
                }
            }
        }

        // State and pose reset as soon as the bursts are spawned.
        info.nState = 0;
        GetComponent<Animator> ().SetBool ("att", false);

        procCurrPattern = null;
    }

    IEnumerator WingEffect (float _during)
    {
        Bullets.AllFree ();

        info.nState = 2;
        GetComponent<Animator> ().SetBool ("att2", true);

        yield return new WaitForSeconds (0.2f);

        // First fan: four groups from wing1, each starting 27.5 degrees further clockwise, with
        // three shots per group.
        float slice = 27.5f;
        float sdeg = 20f;
        for (int i = 0 ; i < 4 ; i++)
        {
            float deg = sdeg - slice * i;
            for (int j = 0 ; j < 3 ; j++)
            {
                // The subtraction accumulates, so the offsets within a group are 0, 5 and 15
                // degrees; the first group fires at 20, 15 and 5 degrees, and the second at -7.5,
                // -12.5 and -22.5.
                deg -= 5f * j;
                // The angle is applied before transform.rotation, so the fan turns with the boss.
                Quaternion rt = Quaternion.Euler (0, 0, deg) * transform.rotation;
                GameObject bullet = Bullets.Alloc ();
                if (bullet != null)
                {
                    bullet.GetComponent<BulletCtrl> ().Pool = Bullets;
                    bullet.GetComponent<BulletCtrl> ().Owner = gameObject;

                    // Looks up the child named wing1 for each shot, so the shots follow the wing
                    // if it moves during the fan.
                    bullet.transform.position = transform.Find ("wing1").position;
                    bullet.transform.rotation = rt;
                    bullet.GetComponent<LinearMovable> ().velocity = (rt * (Vector3)Vector2.right).normalized * 6.04f;
                }
                // A 0.06 s gap between shots makes the fan sweep; the 12 shots take about 0.72 s.
                yield return new WaitForSeconds (0.06f);
            }
        }

        yield return new WaitForSeconds (0.1f);

        for (int i = 0 ; i < 4 ; i++)
        {
            // The second fan mirrors the first from wing2: groups start at -20 and step 27.5
            // degrees counter-clockwise with offsets of 0, 5 and 15, so the first group fires at
            // -20, -15 and -5.
            float deg = -sdeg + slice * i;
            for (int j = 0 ; j < 3 ; j++)
            {
                deg += 5f * j;
                Quaternion rt = Quaternion.Euler (0, 0, deg) * transform.rotation;
                GameObject bullet = Bullets.Alloc ();
                if (bullet != null)
                {
                    bullet.GetComponent<BulletCtrl> ().Pool = Bullets;
                    bullet.GetComponent<BulletCtrl> ().Owner = gameObject;

                    bullet.transform.position = transform.Find ("wing2").position;
                    bullet.transform.rotation = rt;
                    bullet.GetComponent<LinearMovable> ().velocity = (rt * (Vector3)Vector2.right).normalized * 6.04f;
                }
                yield return new WaitForSeconds (0.06f);
            }
        }

        info.nState = 0;
        GetComponent<Animator> ().SetBool ("att2", false);

        procCurrPattern = null;
    }
    #endregion
}
