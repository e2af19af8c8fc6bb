/*
 * A flying enemy with 60 HP that moves along info.vDir and, when it attacks, fires two pooled
 * bullets from two child weapon points. MakeMonstersSequence registers TargetHomming followed by
 * Fire as the scripted step. CheckArcState is handed to ComeAnim and, once the monster is
 * detected, it preempts that step every frame by stopping procCurrPattern and starting either Fire
 * or RunAway. Each pattern clears procCurrPattern when it ends. The attack state set in Fire and
 * the bRunAway flag set in RunAway are the only things that keep the next frame's check from
 * stopping a run it just started.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigBeeCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        // These values are assigned before base.Init, so the base setup reads 60 HP and a speed of
        // 0.85.
        info.fHP = info.fMaxHP = 60;

        Bullets.Init(5, MyOriBullets[0], null);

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
        // Clearing the list afterwards keeps the stopped handles from being stopped a second time.
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> pair1 = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // The sequence step holds TargetHomming with 2.5 and Fire with 1.5, kept in the order they
        // are added.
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
    /// Polled every frame; while detected, and not already running away or attacking, the current
    /// pattern is cancelled and either Fire or RunAway may be started in its place.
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

                // Random.Range(0, 2) gives 0 or 1. On 0, Fire starts only from the appearing
                // state. Otherwise nothing replaces the pattern that was just stopped until a
                // later frame.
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
                            // Because StartCoroutine runs RunAway to its first yield, bRunAway is
                            // already true when this line returns. That makes the guard above skip
                            // this monster until the retreat finishes.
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
            // The distance per frame is vDir times fRunSpeed times the frame time. With a unit
            // vDir and fRunSpeed 2, 2.5 s moves about 5 units.
            transform.position += (Vector3)(info.vDir * ((float)info.fRunSpeed) * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        // When the monster is undetected, no movement happens and bRunAway is reset immediately.
        if (info.bDetected)
        {
            float timer = 0.0f;
            info.bRunAway = true;
            info.nState = (int)BigBeeDrone.eState.ST_ARC_APPERING;
            while (timer < _during)
            {
                // Negating vDir moves the body straight back along its heading at the same speed.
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
        // When the monster is not attackable, the run lasts one frame and only clears
        // procCurrPattern.
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            // Entering the attack state makes CheckArcState skip this monster, so both shots and
            // the reset below run uninterrupted.
            info.nState = (int)BigBeeDrone.eState.ST_ARC_ATTACK;
            GetComponent<Animator>().SetBool("att", true);

            yield return new WaitForSeconds(0.2f);
            // One sound covers both shots. It plays after the 0.2 s wind-up.
            SoundManager.Instance.Play("sfx_mon_attack_dia_01");

            {
                GameObject bullet1 = Bullets.Alloc();
                if (bullet1)
                {
                    // Each bullet is given this pool and this object as its owner before it is
                    // placed.
                    bullet1.GetComponent<BigBeeBulletCtrl>().Pool = Bullets;
                    bullet1.GetComponent<BigBeeBulletCtrl>().Owner = this.gameObject;
                    // The first shot leaves from the child named "Weapon" and the second from
                    // "Weapon (1)". Both are looked up by name on every shot.
                    bullet1.transform.position = transform.Find("Weapon").position;
                    bullet1.transform.rotation = transform.rotation;
                    // The bullet's velocity is vDir scaled by 5.04, so with a unit vDir the bullet
                    // travels 5.04 units per second, independent of the body's rotation.
                    bullet1.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
                    bullet1.GetComponent<BigBeeBulletCtrl>().Init(Target);
                }
            }

            // Timeline: 0.2 s wind-up, first shot, 0.7 s gap, second shot, then one more frame.
            // The state returns to normal about 0.9 s after Fire began.
            yield return new WaitForSeconds(0.7f);

            {
                GameObject bullet1 = Bullets.Alloc();
                if (bullet1)
                {
                    bullet1.GetComponent<BigBeeBulletCtrl>().Pool = Bullets;
                    bullet1.GetComponent<BigBeeBulletCtrl>().Owner = this.gameObject;
                    bullet1.transform.position = transform.Find("Weapon (1)").position;
                    bullet1.transform.rotation = transform.rotation;
                    bullet1.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
                    bullet1.GetComponent<BigBeeBulletCtrl>().Init(Target);
                }
            }


            yield return null;


            // Returning to the normal state lets CheckArcState pick a new pattern again from the
            // next frame.
            info.nState = (int)BigBeeDrone.eState.ST_ARC_NORMAL;
            GetComponent<Animator>().SetBool("att", false);
        }
        procCurrPattern = null;
    }
}
