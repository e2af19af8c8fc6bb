/*
 * A flying enemy with 60 HP that moves along info.vDir, fires single shots from the Bullets pool,
 * and while detected keeps choosing each frame between one shot and a short retreat.
 * MakeMonstersSequence registers TargetHomming followed by Fire as its scripted step.
 * CheckArcState is handed to ComeAnim and, once info.bDetected is set, stops whatever pattern is
 * running and starts a new one. All patterns share procCurrPattern as the handle of the running
 * coroutine and clear it when they finish. info.nState and info.bRunAway act as the flags that
 * stop CheckArcState from cutting off a shot or retreat it has just started.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigBee3Ctrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        // Both values are set before base.Init runs, so that call already sees 60 HP and a speed
        // of 0.85.
        info.fHP = info.fMaxHP = 60;

        Bullets.Init(4, MyOriBullets[0], null);

        base.Init();

        ComeAnim(StateMachine, CheckArcState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine p in liUsedCoroutines)
        {
            StopCoroutine(p);
        }
        // Clearing the list after stopping the coroutines keeps a later call from stopping the
        // same handles again.
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> pair1 = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // This single sequence step pairs TargetHomming with 2.5 and Fire with 1.5, in the order
        // they are added.
        KeyValuePair<MonsterPattern, ObscuredFloat> pair11 = new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f);
        KeyValuePair<MonsterPattern, ObscuredFloat> pair12 = new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 1.5f);

        pair1.Add(pair11);
        pair1.Add(pair12);
        info.liSeq.Add(pair1);
    }

    protected override void ApplyData()
    {

    }

    /// <summary>
    /// Runs every frame; while detected, and not already running away or attacking, any running
    /// pattern is stopped and a new one chosen.
    /// </summary>
    IEnumerator CheckArcState()
    {
        while (true)
        {
            if (info.bDetected && !info.bRunAway && info.nState != (int)BigBeeDrone.eState.ST_ARC_ATTACK)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // With int arguments Random.Range leaves out the upper bound, so the result is 0
                // or 1 with equal odds. Case 0 starts nothing unless the state is still the
                // appearing state, so on that roll the pattern stopped above stays unreplaced for
                // this frame.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == (int)BigBeeDrone.eState.ST_ARC_APPERING)
                        {
                            procCurrPattern = StartCoroutine(Fire(1.5f));
                        }
                        break;
                    case 1:
                        if (!info.bRunAway)
                        {
                            // StartCoroutine runs RunAway up to its first yield, which sets
                            // bRunAway. The check on the next frame therefore skips this monster
                            // until the retreat ends.
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        }
                        break;
                }
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.nState = (int)BigBeeDrone.eState.ST_ARC_APPERING;
        while (timer < _during)
        {
            // The step is fRunSpeed times the length of vDir per second. For example, with
            // fRunSpeed 2 and a vDir of length 1, 2.5 s covers about 5 units.
            transform.position += (Vector3)(info.vDir * ((float)info.fRunSpeed) * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        // When the monster is not detected, the move is skipped and bRunAway is cleared at once.
        if (info.bDetected)
        {
            float timer = 0.0f;
            info.bRunAway = true;
            info.nState = (int)BigBeeDrone.eState.ST_ARC_APPERING;
            while (timer < _during)
            {
                // This is the same motion as in TargetHomming, but along -vDir, away from the
                // heading.
                transform.position += (Vector3)(-info.vDir * ((float)info.fRunSpeed) * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // When the monster cannot attack, this only waits one frame and then clears
        // procCurrPattern.
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            // While the state is the attack state, CheckArcState leaves this run alone until the
            // state is set back to normal below.
            info.nState = (int)BigBeeDrone.eState.ST_ARC_ATTACK;
            GetComponent<Animator>().SetBool("att", true);

            yield return new WaitForSeconds(0.2f);
            // When every pooled bullet is in use, all of them are reclaimed first so that Alloc
            // has one to hand out.
            if (Bullets.IsAllUsed())
            {
                Bullets.AllFree();
            }
            GameObject bullet1 = Bullets.Alloc();
            // The sound plays whether or not Alloc returned a bullet.
            SoundManager.Instance.Play("sfx_mon_attack_dia_02");
            if (bullet1)
            {
                bullet1.transform.position = transform.position;
                bullet1.transform.rotation = transform.rotation;
                bullet1.GetComponent<BigBeeBullet5Ctrl>().Owner = this.gameObject;
                // The bullet starts at this body's position and rotation and is given Target. Its
                // movement after that is left to BigBeeBullet5Ctrl.
                bullet1.GetComponent<BigBeeBullet5Ctrl>().Init(Target);
            }

            yield return null;

            info.nState = (int)BigBeeDrone.eState.ST_ARC_NORMAL;
            GetComponent<Animator>().SetBool("att", false);
        }
        procCurrPattern = null;
    }
}
