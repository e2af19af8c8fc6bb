/*
 * Drives a monster that alternates between moving along info.vDir and a double sine-wave attack.
 * Two bullet pools are filled asynchronously at Init, and both are emptied before each attack and
 * before death. A per-frame check coroutine sets detection from the distance to Target and
 * rewrites info.nState from it. While no pattern runs, that check also drives the att animation
 * flag. Fire launches two Sin coroutines one second apart, and each moves six bullets from each
 * pool along mirrored waves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class LavaGolemCtrl : MonsterBase
{
    ObjectPool Bullet2s = new ObjectPool ();

    public override void Init ()
    {
        info.fDefaultModeSpeed = 1.25f;
        info.fHP = info.fMaxHP = 60f;

        // The pools are filled from separate prototypes: index 0 for one side of each wave and
        // index 1 for the mirrored side.
        StartCoroutine(Bullets.InitAsync (12, 12, MyOriBullets [0], null, null));
        StartCoroutine (Bullet2s.InitAsync (12, 12, MyOriBullets [1], null, null));
        base.Init ();

        ComeAnim (StateMachine, CheckWrrState);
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

    public override void ActionBeforeDie ()
    {
        Bullets.AllFree ();
        Bullet2s.AllFree ();
    }

    protected override void MakeMonstersSequence ()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>> ();

        liSeq.Add (new KeyValuePair<MonsterPattern, ObscuredFloat> (TargetHomming, 2.5f));
        liSeq.Add (new KeyValuePair<MonsterPattern, ObscuredFloat> (Fire, 2.5f));

        info.liSeq.Add (liSeq);
    }

    protected override void ApplyData ()
    {
    }

    #region 
    IEnumerator CheckWrrState ()
    {
        while (true)
        {
            if (Target != null)
            {
                // When Target is null, bDetected keeps its last value.
                info.bDetected = Vector2.Distance (Target.transform.position, transform.position) <= info.fDetectRange;
            }

            // nState is rewritten here every frame, so a state set by a pattern can be overwritten
            // on this loop's next pass.
            if (info.bDetected)
            {
                info.nState = 2;
            }
            else
            {
                info.nState = 0;
            }

            if (procCurrPattern == null)
            {
                // While a pattern runs, the pattern owns the Animator flags; otherwise att follows
                // detection.
                GetComponent<Animator> ().SetBool ("att", info.bDetected);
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

    Coroutine procS1;
    Coroutine procS2;
    IEnumerator Fire (float _during)
    {
        if (!IsAttackableState ())
        {
            // When the monster is not attackable, one frame passes and the pattern ends without
            // firing.
            yield return null;
        }
        else
        {
            info.nState = 2;
            GetComponent<Animator> ().SetBool ("att2", true);
            yield return new WaitForSeconds (1f);

            info.nState = 0;
            GetComponent<Animator> ().SetBool ("att2", false);

            // Frees bullets from the last attack before the new waves allocate; two waves take six
            // from each pool.
            Bullets.AllFree ();
            Bullet2s.AllFree ();
            info.bHumming = false;

            // Earlier waves are stopped so they no longer move bullets that were just freed and
            // will be reused.
            if (procS1 != null)
                StopCoroutine (procS1);

            if (procS2 != null)
                StopCoroutine (procS2);

            SoundManager.Instance.Play ("sfx_mon_attack_one_02");
            procS1 = StartCoroutine (Sin (info.vDir));
            yield return new WaitForSeconds (1f);

            // The second wave starts 1 s later from the info.vDir current at that moment, so it
            // can head a different way from the first.
            procS2 = StartCoroutine (Sin (info.vDir));
            info.bHumming = true;
        }

        procCurrPattern = null;
    }

    IEnumerator Sin (Vector2 _startdir)
    {
        float timer = 0f;

        float deg = 0;

        List<GameObject> liWho1 = new List<GameObject> ();
        List<GameObject> liWho2 = new List<GameObject> ();

        for (int i = 0 ; i < 6 ; i += 1)
        {
            GameObject bullet = Bullets.Alloc ();
            GameObject bullet2 = Bullet2s.Alloc ();

            if (bullet)
            {
                bullet.GetComponent<BulletCtrl> ().Owner = gameObject;
                bullet.GetComponent<BulletCtrl> ().Pool = Bullets;
                liWho1.Add (bullet);
            }

            if (bullet2)
            {
                bullet2.GetComponent<BulletCtrl> ().Owner = gameObject;
                bullet2.GetComponent<BulletCtrl> ().Pool = Bullet2s;
                liWho2.Add (bullet2);
            }
        }

        // rot is the start direction's angle from world right, in the range 0 to 360 degrees; for
        // (0, -1), Vector2.Angle gives 90, so rot is 270.
        float rot = _startdir.y < 0f ? 360f - Vector2.Angle (Vector2.right, _startdir) : Vector2.Angle (Vector2.right, _startdir);

        // The path is anchored where the monster stood when the wave began, so it doesn't follow
        // later movement.
        var center = transform.position;
        while (timer < 30f)
        {
            // Each pass of this loop moves only bullet pair i and then waits a frame, so the six
            // pairs are updated in turn and sit at different points on the same path.
            for (int i = 0 ; i < 6 ; i += 1)
            {
                var _arg1 = timer;
                var _arg2 = 3f * Mathf.Sin (deg * Mathf.Deg2Rad);
                var _arg3 = -3f * Mathf.Sin (deg * Mathf.Deg2Rad);
                var _arg4 = Mathf.Cos (rot * Mathf.Deg2Rad);
                var _arg5 = Mathf.Sin (rot * Mathf.Deg2Rad);

                // The pair (timer, ±3 sin deg) is rotated by rot: timer is the distance along the
                // start direction, and the sine is the sideways swing, opposite for the two pools.
                liWho1 [i].transform.position = center + new Vector3 (_arg4 * _arg1 - _arg5 * _arg2, _arg5 * _arg1 + _arg4 * _arg2, 0f);
                liWho2 [i].transform.position = center + new Vector3 (_arg4 * _arg1 - _arg5 * _arg3, _arg5 * _arg1 + _arg4 * _arg3, 0f);
                yield return null;

                // Distance grows 10.04 units per second and the swing turns 300 degrees per
                // second, one full wave every 1.2 s; the loop stops when distance reaches 30,
                // after about 3 s.
                timer += Time.deltaTime * 10.04f;
                deg += Time.deltaTime * 300f;
            }
        }
    }
    #endregion
}
