/*
 * A four-way Beholder monster with 60 HP and a pool of four lasers. Its opening sequence wanders,
 * waits, homes and then fires. Once the player is detected, CheckMgcState keeps cutting in with
 * Fire or RunAway. All patterns share info.nState, info.bHumming, info.fRunSpeed and info.vDir.
 * Each one clears procCurrPattern when it finishes, so CheckMgcState can tell nothing is running.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;
using static MonsterBase;

public class Beholder2Ctrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 60;
        // Four pooled lasers match the four that each Fire volley allocates.
        Bullets.Init(4, MyOriBullets[0]);

        base.Init();
        ComeAnim(StateMachine, CheckMgcState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (var p in liUsedCoroutines)
        {
            StopCoroutine(p);
        }
        liUsedCoroutines.Clear();
    }

    // 초기화되고 시작되는 첫 시퀀스패턴 정의
    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liFirst = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        // Each entry pairs a pattern with a float, listed in the order wander, none, homing, fire.
        liFirst.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(WaRiGaRi), 5.0f));
        liFirst.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), 2.0f));
        liFirst.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 5.0f));
        liFirst.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 4.5f));
        info.liSeq.Add(liFirst);
    }

    protected override void ApplyData()
    {

    }

    /// <summary>
    /// Runs every frame while the player is detected and restarts a pattern each frame, so whatever
    /// pattern was running is cut off here, except a running Fire or RunAway, which is left to finish.
    /// </summary>
    System.Collections.IEnumerator CheckMgcState()
    {
        while (true)
        {
            if (info.bDetected && info.nState != ATTACKABLESTATE && !info.bRunAway)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // The integer Random.Range excludes its upper bound, so this yields 0 or 1 with
                // equal chance.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        // Fire starts only from the moving state. Otherwise the pattern stopped
                        // above stays stopped, and the choice is made again next frame.
                        if (info.nState == MOVINGSTATE)
                            procCurrPattern = StartCoroutine(Fire(4.5f));
                        break;
                    case 1:
                        if (!info.bRunAway)
                        {
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        }

                        break;
                }
            }

            yield return null;
        }
    }

    System.Collections.IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;

        info.nState = MOVINGSTATE;
        // Fire clears bHumming and sets it again after its volley, so homing during a volley ends
        // at once without moving.
        if (info.bHumming)
        {
            Bullets.AllFree();
            while (timer < _during)
            {
                // The monster moves along info.vDir as it stands; this method does not change the
                // direction.
                transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }
        procCurrPattern = null;
    }

    System.Collections.IEnumerator WaRiGaRi(float _during)
    {
        float timer = 0.0f;

        // Rotating the right vector by a random angle gives a random unit heading, for example 90
        // degrees gives (0,1).
        info.vDir = Quaternion.Euler(0, 0, Random.Range(0.0f, 360.0f)) * Vector2.right;
        info.vDir.Normalize();

        info.nState = MOVINGSTATE;
        // Any live lasers go back to the pool before wandering starts.
        Bullets.AllFree();
        while (timer < _during)
        {
            transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    System.Collections.IEnumerator RunAway(float _during)
    {
        if (info.bDetected && info.nState != ATTACKABLESTATE)
        {
            Bullets.AllFree();
            float timer = 0.0f;
            info.bRunAway = true;

            info.nState = MOVINGSTATE;
            while (timer < _during)
            {
                // The monster moves opposite to info.vDir, away from where it was heading.
                transform.position += (Vector3)(-info.vDir) * info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }
        // bRunAway is reset whether or not the flight ran, so the detection loop may choose again.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    System.Collections.IEnumerator Fire(float _during)
    {
        // When not attackable, Fire waits one frame and ends with nothing fired.
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = ATTACKABLESTATE;
            info.bHumming = false;
            // A zero run speed stops the movement patterns, since each multiplies by fRunSpeed.
            info.fRunSpeed = 0.0f;

            var vDir = info.vDir;
            float rot_z = vDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vDir) : Vector2.Angle(Vector2.right, vDir);
            // All four lasers start at the monster's current position.
            Vector2[] vec = { transform.position, transform.position, transform.position, transform.position };
            for (int ndx = 0; ndx < 4; ++ndx)
            {
                GameObject Bullet = Bullets.Alloc();
                // Alloc can return nothing when the pool is used up, and that laser is then
                // skipped.
                if (Bullet)
                {
                    Bullet.GetComponent<BeholderRasorCtrl>().Pool = Bullets;
                    Bullet.GetComponent<BeholderRasorCtrl>().Owner = this.gameObject;
                    Bullet.transform.position = vec[ndx];
                    // Each laser is turned 90 degrees further than the last. With vDir (1,0) the
                    // lasers point at 0, 90, 180 and 270 degrees.
                    Bullet.transform.rotation = Quaternion.Euler(0, 0, rot_z + 90 * ndx);
                    Bullet.GetComponent<BeholderRasorCtrl>().Init(false, true);
                }
            }

			// The lasers stay out for the whole duration and are then all freed together.
			yield return new WaitForSeconds(_during);
            Bullets.AllFree();
            // Speed, homing and state 0 are restored only after a full volley.
            info.fRunSpeed = info.fDefaultModeSpeed;
            info.bHumming = true;
            info.nState = 0;
        }
        procCurrPattern = null;
    }
}
