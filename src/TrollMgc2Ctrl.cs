/*
 * Runs a 20-HP monster that walks along info.vDir and fires a four-bullet fan. Once the target is
 * detected, CheckMcgState keeps cutting off the current pattern and fires or flees at random. Init
 * sizes the pool and hands StateMachine and CheckMcgState to ComeAnim. The patterns coordinate
 * through procCurrPattern, info.nState and info.bRunAway, which Fire and RunAway hold to keep the
 * checker from interrupting them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrollMgc2Ctrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.6f;

        info.fHP = info.fMaxHP = 20;

        // Eight bullets cover two four-bullet fans; Fire checks each Alloc result and skips any
        // bullet it cannot get.
        Bullets.Init(8, MyOriBullets[0], null);

        base.Init();

        ComeAnim(new System.Func<IEnumerator>(StateMachine), new System.Func<IEnumerator>(CheckMcgState));
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        // Stops every tracked coroutine and empties the list, so a later cancel does not touch
        // stale handles.
        foreach (Coroutine co in liUsedCoroutines)
        {
            StopCoroutine(co);
        }

        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liState = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        // Home for 2.5, then fire for 2.5, added to info.liSeq as a single step.
        liState.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        liState.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(liState);
    }

    protected override void ApplyData()
    {
    }

    /// <summary>
    /// While detected and not fleeing or attacking, each frame stops the current pattern and
    /// randomly picks firing or fleeing.
    /// </summary>
    IEnumerator CheckMcgState()
    {
        while (true)
        {
            if (info.bDetected && false == info.bRunAway && info.nState != (int)MonsterState.ATTACK)
            {
                if (null != procCurrPattern)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }


                // Integer Random.Range excludes 2, so 0 and 1 are equally likely. A 0 outside RUN
                // starts nothing this frame.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == (int)MonsterState.RUN)
                        {
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        }
                        break;

                    case 1:
                        if (false == info.bRunAway)
                        {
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

        info.nState = (int)MonsterState.RUN;

        // Steps along the current vDir at fRunSpeed per second until _during seconds of frame time
        // have passed.
        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        // If the target is not detected, there is no movement, only the resets below.
        if (info.bDetected)
        {
            float timer = 0.0f;


            info.bRunAway = true;
            info.nState = (int)MonsterState.RUN;

            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }

        // Reset on both paths so the checker can act again.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        if (false == IsAttackableState())
        {
            yield return null;
        }
        else
        {
            // ATTACK keeps CheckMcgState from stopping the fan, and it is held through the one
            // frame after firing.
            info.nState = (int)MonsterState.ATTACK;

            GetComponent<Animator>().SetBool("att", true);

            SoundManager.Instance.Play("sfx_mon_attack_one_02");

            float degInterval = 30.0f;
            // degStart is -30 * 2 = -60, so the four bullets head at -60, -30, 0 and 30 degrees
            // relative to vDir.
            float degStart = -degInterval * (4 / 2.0f);

            for (int i=0;i<4;++i)
            {
                GameObject bullet = Bullets.Alloc();
                float deg = degStart + degInterval * i;

                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.transform.position = transform.position;
                    bullet.transform.rotation = transform.rotation;
                    // vDir is widened to Vector3 so the Quaternion can rotate it, then scaled by
                    // BULLET_SPEED.
                    bullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, deg) * (Vector3)info.vDir) * BULLET_SPEED;
                }
            }

            yield return null;

            // Ends in NONE, so the checker's fire branch waits for something to set RUN again.
            info.nState = (int)MonsterState.NONE;

            GetComponent<Animator>().SetBool("att", false);
        }

        procCurrPattern = null;
    }
}
