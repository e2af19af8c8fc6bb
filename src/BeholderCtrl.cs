/*
 * A single-laser Beholder monster with 60 HP and a pool of one laser. It runs the same wander,
 * wait, home and fire sequence and the same fire-or-flee detection loop as the four-way kind. Its
 * Fire aims the one laser by the monster's own transform rotation, not by info.vDir. The patterns
 * share state through info and procCurrPattern, and each clears procCurrPattern on exit.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;
using static MonsterBase;

public class BeholderCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 60;
        // A pool of one is enough, because Fire allocates a single laser per volley.
        Bullets.Init(1, MyOriBullets[0]);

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
    /// Same loop as the four-way Beholder: while detected and not already firing or fleeing, each
    /// frame it stops the current pattern and picks fire or flee.
    /// </summary>
    System.Collections.IEnumerator CheckMgcState()
    {
       while(true)
        {
            if(info.bDetected && info.nState != ATTACKABLESTATE && !info.bRunAway)
            {
                if(procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // The result is 0 or 1, so fire and flee are each picked about half the time.
                switch (Random.Range(0, 2))
                {
                    case 0:
                    // Only the Fire call is guarded by this if. The break runs either way, so case
                    // 0 never falls into case 1.
                    if (info.nState == MOVINGSTATE)
                        procCurrPattern = StartCoroutine(Fire(4.5f));
                        break;
                    case 1:
                        if (!info.bRunAway)
                        {
                            // Flight lasts 1.5 seconds, which is shorter than the 4.5-second
                            // volley.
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
		// Homing moves only while bHumming is set; Fire clears that flag until its volley ends.
		if (info.bHumming)
		{
            Bullets.AllFree();
            while (timer < _during)
            {
                transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }
        procCurrPattern = null;
    }

    System.Collections.IEnumerator WaRiGaRi(float _during)
    {
        // Lasers are freed before a new random heading is picked.
        Bullets.AllFree();
        float timer = 0.0f;

        // The right vector is rotated by a random 0 to 360 degrees; for example 180 degrees gives
        // (-1,0).
        info.vDir = Quaternion.Euler(0, 0, Random.Range(0.0f, 360.0f)) * Vector2.right;
        info.vDir.Normalize();

        info.nState = MOVINGSTATE;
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
        // Flight only runs while the player is detected and no volley is under way. Otherwise the
        // method just resets its flags.
        if (info.bDetected && info.nState != ATTACKABLESTATE)
        {
            Bullets.AllFree();
            float timer = 0.0f;
            info.bRunAway = true;

            info.nState = MOVINGSTATE;
            while (timer < _during)
            {
                // The step is negated, so the monster backs away along its heading at run speed
                // each frame.
                transform.position += (Vector3)(-info.vDir) * info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    System.Collections.IEnumerator Fire(float _during)
    {
        // A state that cannot attack costs one frame and fires nothing.
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = ATTACKABLESTATE;
            info.fRunSpeed = 0.0f;
            // Alloc may return nothing if the single laser is still out, and then no laser is
            // fired this volley.
            GameObject Bullet = Bullets.Alloc();
            info.bHumming = false;
            if (Bullet)
            {              
                Bullet.GetComponent<BeholderRasorCtrl>().Pool = Bullets;
                Bullet.GetComponent<BeholderRasorCtrl>().Owner = this.gameObject;
                Bullet.transform.position = transform.position;
                // The laser copies the monster's rotation rather than an angle taken from
                // info.vDir.
                Bullet.transform.rotation = transform.rotation;
                Bullet.GetComponent<BeholderRasorCtrl>().Init(false, false);   
            }
            // The monster stands still for the full duration, then frees the laser and takes back
            // its default speed and homing.
            yield return new WaitForSeconds(_during);
            Bullets.AllFree();
            info.fRunSpeed = info.fDefaultModeSpeed;
            info.bHumming = true;
            // State 0 is what the monster is left in after a volley.
            info.nState = 0;
        }
        procCurrPattern = null;
    }
}
